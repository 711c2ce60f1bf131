using System;
using System.IO;
using cymerel.Scriptable;
using cymerel.ui.mainmenu;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace cymerel {
	/// <summary>
	/// The game's start: starts the ads, opens the main menu, and holds the device and album
	/// settings the other scripts read.
	/// </summary>
	public class CoreManager : Singleton<CoreManager> {
		public static bool IsInitialized { get; private set; }

		public static bool IsDevice { get { return Application.isMobilePlatform; } }

		public static bool ReleaseBuild { get { return !Debug.isDebugBuild; } }

		public static long Timestamp { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

		/// <summary>
		/// Saved works land here, and so does the image picker's copy of a chosen photo.
		/// </summary>
		public static string AlbumsPath { get { return Application.persistentDataPath; } }

		public static string[] AlbumFiles { get { return Directory.GetFiles(AlbumsPath, "*.png"); } }

		void Awake() {
			EnsureOneCopy();
		}

		void Start() {
			AdsManager.Init();
			Singleton<MainMenuUI>.Activate();
			IsInitialized = true;
		}

		public static void LoadMainScene(PictureAsset pictureAsset) {
			Field.pictureToStich = pictureAsset;
			SceneManager.LoadScene("scene_main");
		}
	}
}
