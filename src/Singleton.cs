using System;
using System.Reflection;
using UnityEngine;

namespace cymerel {
	/// <summary>
	/// Names the Resources prefab that Singleton.Activate instantiates.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class PrefabAttribute : Attribute {
		public readonly string Name;

		public PrefabAttribute(string name) {
			Name = name;
		}
	}

	public class Singleton<T> : MonoBehaviour where T : Singleton<T> {
		private static T instance;

		public delegate void OnActivatedDelegate(bool active);

		/// <summary>
		/// Raised with true by Activate and with false when the instance is destroyed.
		/// </summary>
		public static event OnActivatedDelegate OnActivated;

		/// <summary>
		/// The live instance, else the active one in the loaded scenes, else a new object holding T.
		/// </summary>
		public static T Instance {
			get {
				if (instance == null) instance = FindObjectOfType<T>();
				if (instance == null) instance = new GameObject(typeof(T).Name).AddComponent<T>();
				return instance;
			}
		}

		public static bool IsAwake { get { return instance != null; } }

		public static T Activate() {
			var prefab = typeof(T).GetCustomAttribute<PrefabAttribute>();
			var go = Instantiate(Resources.Load<GameObject>(prefab != null ? prefab.Name : typeof(T).Name));
			go.SetActive(true);
			instance = go.GetComponent<T>();
			if (OnActivated != null) OnActivated(true);
			return instance;
		}

		public static void CloseIfAwaken() {
			if (IsAwake) instance.CloseWindowAndDestroy();
		}

		public void CloseWindowAndDestroy() {
			Destroy(gameObject);
		}

		/// <summary>
		/// A second copy destroys itself; the first stays across scene loads.
		/// </summary>
		protected void EnsureOneCopy() {
			if (instance != null && instance != this) {
				Destroy(gameObject);
				return;
			}
			instance = (T) this;
			DontDestroyOnLoad(gameObject);
		}

		protected void SetParent(string name) {
			transform.SetParent(GameObject.Find(name).transform, false);
		}

		private void OnDestroy() {
			if (instance != this) return;
			instance = null;
			if (OnActivated != null) OnActivated(false);
		}

		protected static void Dlog(string s) {
			Debug.Log(typeof(T).Name + ": " + s);
		}

		protected static void Dlogf(string format, params object[] args) {
			Dlog(string.Format(format, args));
		}
	}
}
