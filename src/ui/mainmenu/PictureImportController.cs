/*
 * Lets the user pick a photo, choose one of nine sizes and a colour count, and start stitching. A
 * picked or default image is first scaled to a 200-pixel longest side and kept as sourceTexture.
 * Each size slider change rescales that source into textureToStitch and shows it as a sprite.
 * RotateImage turns only the preview and counts quarter turns; PrepareAndGo applies those turns to
 * the texture before passing a new PictureAsset to CoreManager.LoadMainScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using cymerel.Scriptable;
using cymerel.Utility;
using Kakera;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace cymerel.ui.mainmenu
{
	public class PictureImportController : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI textSize;

		[SerializeField]
		private Slider sizeSlider;

		[SerializeField]
		private TextMeshProUGUI textColors;

		[SerializeField]
		private Slider colorsSlider;

		[SerializeField]
		private Unimgpicker imagePicker;

		[SerializeField]
		private Image targetImage;

		[SerializeField]
		private PictureAsset defaultPicture;

		[SerializeField]
		private GameObject instructionText;
		
		/// <summary>
		/// The size slider value indexes this array: indices 0 to 8 give a longest side of 80 to
		/// 200 pixels in steps of 15.
		/// </summary>
		private readonly int[] sizesArray = new int[]{ 80, 95, 110, 125, 140, 155, 170, 185, 200};

		private int currentSizeIndex;

		private Texture2D textureToStitch;

		private Texture2D sourceTexture;
		
		private int rotationCounter = 0;

		private void Start()
		{
			sizeSlider.onValueChanged.AddListener( SizeValueChanged );
			sizeSlider.minValue = 0;
			sizeSlider.maxValue = sizesArray.Length - 1;

			colorsSlider.onValueChanged.AddListener( ColorsValueChanged );
			colorsSlider.minValue = 1;
			// ColorsValueChanged and PrepareAndGo multiply this 1 to 4 range by 8, giving 8 to 32
			// colours.
			colorsSlider.maxValue = 4;
			
			// The picker reports a file path; loading runs as a coroutine because it yields on the
			// WWW request.
			imagePicker.Completed += ( string path ) =>
			{
				StartCoroutine( LoadImage( path ) );
			};
		}

		private IEnumerator LoadImage( string path )
		{
			instructionText.SetActive( false );
			Singleton<WorkInProgressGearUI>.Activate();
			string url = "file://" + path;
			WWW www = new WWW( url );
			yield return www;

			var texture = www.texture;
			www.Dispose();
			if ( texture == null )
			{
				Debug.LogError( "Failed to load texture url:" + url );
				Singleton<WorkInProgressGearUI>.CloseIfAwaken();
				yield break;
			}

			// The source is fixed at 200, the largest size, and the slider is moved to its last
			// index to match; one already there raises no change, so the new source is scaled here.
			sourceTexture = CreateScaledCopy( texture, 200 );
			if ( sizeSlider.value == sizeSlider.maxValue )
				SizeValueChanged( sizeSlider.value );
			sizeSlider.value = sizeSlider.maxValue;

			Singleton<WorkInProgressGearUI>.CloseIfAwaken();
		}

		public static Texture2D CreateScaledCopy( Texture2D texture, int targetSize )
		{
			// Graphics.CopyTexture needs a destination of matching size and format, so the copy
			// takes the source's width, height and format.
			var textureCopy = new Texture2D( texture.width, texture.height, texture.format, texture.mipmapCount > 1, false );
			Graphics.CopyTexture( texture, textureCopy );
			textureCopy.filterMode = FilterMode.Bilinear;
			Debug.LogFormat("source texture {0}x{1}", texture.width, texture.height);
			Vector2Int resizes = CalcResizes( textureCopy, targetSize );
			TextureScale.Point( textureCopy, resizes.x, resizes.y );
			Debug.LogFormat("resized texture {0} * {1} ", textureCopy.width, textureCopy.height);
			textureCopy.Apply();

			return textureCopy;
		}

		private void CreateSprite()
		{
			textureToStitch.filterMode = FilterMode.Point;
			var rect = new Rect( 0, 0, textureToStitch.width, textureToStitch.height );
			targetImage.sprite = Sprite.Create( textureToStitch, rect, Vector2.zero );
			targetImage.preserveAspect = true;
		}

		private void ColorsValueChanged( float arg0 )
		{
			int n = (int) arg0;
			n *= 8;
			textColors.text = n.ToString();
		}

		/// <summary>
		/// Sets the longer side to targetSize and scales the other side with integer division. For
		/// example, 400x300 at 200 gives 200x150, and 300x401 at 200 gives 149x200. A square takes
		/// the second branch, so both sides equal targetSize. A null texture gives (0,0).
		/// </summary>
		public static Vector2Int CalcResizes( Texture texture, int targetSize )
		{
			if ( texture == null )
				return Vector2Int.zero;
			
			if ( texture.width > texture.height )
			{
				// w> h
				return new Vector2Int( targetSize, texture.height * targetSize / texture.width );
			}

			return new Vector2Int( texture.width * targetSize / texture.height, targetSize );
		}

		private void SizeValueChanged( float arg0 )
		{
			currentSizeIndex = (int) arg0;
			var size = sizesArray[currentSizeIndex];

			// Measured against the 200-pixel source, so the label matches the size that
			// CreateScaledCopy produces below.
			Vector2Int wh = CalcResizes( sourceTexture, size );
			
			textSize.text = $"{wh.x} x {wh.y}";
			Debug.Log( textSize.text );

			// Always rescales from sourceTexture rather than the last textureToStitch, so repeated
			// slider moves do not compound.
			textureToStitch = CreateScaledCopy( sourceTexture, size );
			
			CreateSprite();
		}

		public void PickPhoto()
		{
			// Off device, the default picture asset is used instead of the picker. Setting the
			// slider to its last index calls SizeValueChanged only if the value actually changes.
			if ( CoreManager.IsDevice )
			{
				Debug.Log("Trying to pick photo");
				imagePicker.Show( "Select Image", "unimgpicker", 512 );
			}
			else
			{
				sourceTexture = CreateScaledCopy( defaultPicture.picture, 200 );
				sizeSlider.value = sizeSlider.maxValue;
			}
		}

		public void Stitch()
		{
			// PrepareAndGo runs after the rewarded video whatever its success flag, and runs at
			// once when no video is ready.
			if ( AdsManager.HasRewardedVideoReady )
			{
				AdsManager.ShowRewardedVideo( ( success ) =>
				{
					PrepareAndGo();
				}, gameObject );
			}
			else
			{
				PrepareAndGo();
			}			
		}

		private void PrepareAndGo()
		{
			// RotateImage keeps rotationCounter between 0 and 3, so this applies at most three
			// Utility.Rotate calls, one per recorded turn.
			if ( rotationCounter > 0 )
			{
				MNP.ShowPreloader("Title", "Preparing image");
				for ( int i = 0; i < rotationCounter; i++ )
				{
					textureToStitch = Utility.Utility.Rotate( textureToStitch );
				}
				MNP.HidePreloader();
			}

			PictureAsset pictureAsset = ScriptableObject.CreateInstance<PictureAsset>();
			pictureAsset.picture = textureToStitch;
			pictureAsset.colors = (int) colorsSlider.value * 8;
			// The new GUID prefix gives each import its own file name.
			pictureAsset.filename = Guid.NewGuid() + "import.png";

			CoreManager.LoadMainScene( pictureAsset );
			Debug.Log("Filename assigned: " + pictureAsset.filename);
			PlayerInfo.Inventory.Add( "pickphotoleft", 1 );
		}

		/// <summary>
		/// Returns an n-by-n row-major copy turned a quarter: output row i, column j takes input
		/// row n-j-1, column i. For n=2, [a b; c d] becomes [c a; d b]. The matrix must hold at
		/// least n*n entries.
		/// </summary>
		private static Color32[] RotateMatrix( Color32[] matrix, int n )
		{
			Color32[] ret = new Color32[n * n];

			for ( int i = 0; i < n; ++i )
			{
				for ( int j = 0; j < n; ++j )
				{
					ret[i * n + j] = matrix[( n - j - 1 ) * n + i];
				}
			}

			return ret;
		}

		public void RotateImage()
		{
			this.rotationCounter++;
			// Wraps to 0 after four turns, because a full turn brings the image back to its start.
			this.rotationCounter %= 4;
			targetImage.transform.Rotate( 0, 0, -90 );
		}
	}
}
