/*
 * Rebuilds the album grid each time the main menu switches to the album submenu. It destroys the
 * existing children of the content transform, then clones a hidden preview template once for each
 * file in CoreManager.AlbumFiles whose name lacks "unimgpicker". Finally it resets the scroll view
 * to its top.
 */
using System.IO;
using cymerel.Scriptable;
using UnityEngine;
using UnityEngine.UI;

namespace cymerel.ui.mainmenu
{
	public class AlbumController : MonoBehaviour
	{
		[SerializeField]
		private PicturePreviewUI prefabPicture;

		[SerializeField]
		private Transform contenTransform;

		[SerializeField]
		private ScrollRect _scrollRect;

		private void Awake()
		{
			// Hidden so that only clones appear; PicturePreviewUI.Init reactivates each clone.
			prefabPicture.gameObject.SetActive( false );
		}

		private void Start()
		{
			Singleton<MainMenuUI>.Instance.OnSubmenuChanged += InstanceOnOnSubmenuChanged;
		}

		private void InstanceOnOnSubmenuChanged( MainMenuUI.Submenu sm )
		{
			if ( sm != MainMenuUI.Submenu.album ) return;

			VisualUpdate();
		}

		private void VisualUpdate()
		{
			foreach ( Transform t in contenTransform )
			{
				Destroy( t.gameObject );
			}

			string[] files = CoreManager.AlbumFiles;

			for ( int i = 0; i < files.Length; i++ )
			{
				string fullFilename = files[i];
				string filename = Path.GetFileNameWithoutExtension( fullFilename );

				if ( filename.Contains( "unimgpicker" ) ) continue;

				PictureAsset pa = ScriptableObject.CreateInstance<PictureAsset>();
				// Only the bare file name is stored; PicturePreviewUI.Init rebuilds the PNG path
				// from CoreManager.AlbumsPath and loads it.
				pa.filename = filename;

				PicturePreviewUI o = Instantiate( prefabPicture );
				o.transform.SetParent( contenTransform, false );
				o.name = "mywork";
				o.Init( pa );
			}

			// Layout is forced first so that the normalized position (0,1), the top, applies to
			// the new content size.
			Canvas.ForceUpdateCanvases();
			_scrollRect.normalizedPosition = new Vector2( 0, 1 );
		}
	}
}
