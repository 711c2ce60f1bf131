/*
 * Shows one picture tile with its image. The tile has a size label, a pin when a saved album copy
 * exists, and a dollar badge when the picture needs a subscription the player lacks. Clicking an
 * unbadged tile loads the main scene with its PictureAsset. Clicking a badged tile first plays a
 * rewarded video, and the first such click shows an explanation popup. The static isPlaying flag
 * is shared by all tiles and blocks clicks once a video starts; each tile's Start resets it.
 */
using System.Collections;
using System.IO;
using cymerel.Scriptable;


using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace cymerel.ui.mainmenu
{
	public class PicturePreviewUI : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI pictureName;

		[SerializeField]
		private Image imagePreview;

		[SerializeField]
		private GameObject pin;

		[SerializeField]
		private GameObject coil;

		[SerializeField]
		private GameObject dollar;
		private PictureAsset myPictureAsset;
		private Button btnPlay;
		public static bool isPlaying = false;

		private void Awake()
		{
			// Pin and coil are hidden only when they are assigned.
			if (pin  != null) pin.SetActive( false );
			if (coil  != null) coil.SetActive( false );
		}

		private void Start()
		{
			isPlaying = false;
			
			btnPlay = imagePreview.GetComponent<Button>();
			btnPlay.onClick.AddListener( () =>
			{
				if (isPlaying) return;
				
				if ( dollar.activeSelf )
				{
					// The videoshown value records that the popup has been seen; after Ok it is
					// set to 1, and later clicks go straight to the video.
					if (PlayerInfo.Inventory.Get("videoshown") == 0)
					{
						MNPopup p = new MNPopup("Information", "Use the application for free, but help the project and watch the video advertising");
						p.AddAction("Ok", () => {
							PlayerInfo.Inventory.Set( "videoshown", 1 );
							ActivateWithAds();
						});
						p.Show();
						return;
					}
					
					ActivateWithAds();
				}
				else
				{
					CoreManager.LoadMainScene( myPictureAsset );	
				}
			} );
		}

		
		private void ActivateWithAds()
		{
			if ( AdsManager.HasRewardedVideoReady )
			{
				// Set before the video so that clicks during it are ignored.
				isPlaying = true;
				// The level loads after the video whatever its success flag, following a 0.1
				// second wait in LoadLevel.
				AdsManager.ShowRewardedVideo( ( success ) => { StartCoroutine(LoadLevel()); }, gameObject );
			}
			else
			{
				MNPopup p = new MNPopup("Information", "Video ads is not ready yet");
				p.AddAction("Ok", () => { });
				p.Show();
			}
		}

		private IEnumerator LoadLevel()
		{
			yield return new WaitForSeconds(0.1f);
			Debug.Log("CoreManager.LoadMainScene( myPictureAsset );");
			CoreManager.LoadMainScene( myPictureAsset );
		}

		private void OnDestroy()
		{
			if ( Singleton<SubscriptionController>.IsAwake )
			{
				Singleton<SubscriptionController>.Instance.OnActivateSubscription -= InstanceOnOnActivateSubscription;
			}
		}

		private void InstanceOnOnActivateSubscription( SubscriptionProduct product )
		{
			// Unsubscribes on its first call, so it runs once. The badge is cleared only if a
			// subscription is now active.
			Singleton<SubscriptionController>.Instance.OnActivateSubscription -= InstanceOnOnActivateSubscription;

			if ( SubscriptionController.HasSubscription )
			{
				dollar.SetActive( false );
			}
		}

		public void Init( PictureAsset pictureAsset )
		{
			gameObject.SetActive( true );
			myPictureAsset = pictureAsset;

			// Album copies are found by file name as a PNG under CoreManager.AlbumsPath, with a
			// JSON palette beside the PNG.
			string path = string.Format( "{0}/{1}.png", CoreManager.AlbumsPath, pictureAsset.filename );
			if ( File.Exists( path ) )
			{
				Debug.LogFormat( "File {0} is on the disk loading", pictureAsset.filename );
				LoadImageFromAlbum( pictureAsset.filename );
				pin.SetActive( true );
			}

			// An active pin hides the size label, so saved works show the pin in its place.
			pictureName.gameObject.SetActive( !pin.activeSelf );
			dollar.SetActive( pictureAsset.needSubscription && !SubscriptionController.HasSubscription );
			// Only badged tiles subscribe; OnDestroy removes the handler whenever the controller
			// is awake.
			if ( dollar.activeSelf )
			{
				Singleton<SubscriptionController>.Instance.OnActivateSubscription += InstanceOnOnActivateSubscription;
			}

			CreateImageFromTexture();
		}

		private void CreateImageFromTexture()
		{
			var rect = new Rect( 0, 0, myPictureAsset.picture.width, myPictureAsset.picture.height );
			imagePreview.sprite = Sprite.Create( myPictureAsset.picture, rect, Vector2.zero );
			
			int x = myPictureAsset.picture.width;
			int y = myPictureAsset.picture.height;
			
			Vector2Int originalSize = new Vector2Int(x, y);

			// A positive overrideWidth makes the label show the size scaled by CalcResizes. For
			// example, a 400x300 picture with an override of 110 reads 110*82.
			if ( myPictureAsset.overrideWidth > 0 )
			{
				originalSize = PictureImportController.CalcResizes( myPictureAsset.picture, myPictureAsset.overrideWidth );
			}

			pictureName.text = $"{originalSize.x}*{originalSize.y}";
		}

		private void LoadImageFromAlbum( string filename )
		{
			// img
			string path = string.Format( "{0}/{1}.png", CoreManager.AlbumsPath, filename );
			Texture2D pic = null;
			if ( File.Exists( path ) )
			{
				byte[] fileData = File.ReadAllBytes( path );
				// LoadImage replaces the initial 2x2 size with the decoded image's size.
				pic = new Texture2D( 2, 2, TextureFormat.RGBA32, false );
				pic.LoadImage( fileData );
			}

			myPictureAsset.picture = pic;
			pin.SetActive( true );

			// palette
			path = string.Format( "{0}/{1}.json", CoreManager.AlbumsPath, filename );
			if ( File.Exists( path ) )
			{
				StreamReader reader = new StreamReader( path );
				string jsonData = reader.ReadToEnd();
				reader.Close();

				QuantizationPaletteAsset pa = ScriptableObject.CreateInstance<QuantizationPaletteAsset>();
				pa.FromJson( jsonData );

				myPictureAsset.paletteAsset = pa;
				// A saved palette marks the asset as work in progress that uses that palette.
				myPictureAsset.wip = true;
			}
		}
	}
}
