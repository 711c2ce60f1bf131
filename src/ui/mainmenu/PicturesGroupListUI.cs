/*
 * Fills one rank's scrolling list with a preview tile per picture, each cloned from a hidden
 * template and given a new PictureAsset. Display sizes cycle through 110, 90 and 75 by index, and
 * every picture gets 32 colours. From the third picture on, a subscription is required when the
 * enable_unlock_for_ads config is true.
 */
using cymerel.Scriptable;
using UnityEngine;
using UnityEngine.UI;

namespace cymerel.ui.mainmenu
{
	public class PicturesGroupListUI : MonoBehaviour
	{
		[SerializeField]
		private Transform content;

		[SerializeField]
		private PicturePreviewUI previewTemplate;

		[SerializeField]
		private ScrollRect scroll;

		private RankAsset myRank;

		private void Start()
		{
			previewTemplate.gameObject.SetActive( false );
		}

		public void Init( RankAsset ra )
		{
			gameObject.SetActive( true );

			myRank = ra;

			int[] sizes = new int[] {110, 90, 75};
			int i = 0;
			foreach ( Texture2D texture2D in myRank.pictures )
			{
				PicturePreviewUI p = Instantiate( previewTemplate );
				p.transform.SetParent( content, false );

				PictureAsset pa = ScriptableObject.CreateInstance<PictureAsset>();

				pa.picture = texture2D;
				pa.overrideWidth = sizes[i % sizes.Length];
				pa.colors = 32;
				// The file name joins the rank id and texture name, which is the name
				// PicturePreviewUI.Init looks for among saved album copies.
				pa.filename = $"{myRank.id}-{texture2D.name}";
				pa.needSubscription = i >= 2 && Config.GetBool( "enable_unlock_for_ads" );
				p.Init( pa );
				i++;
			}

			scroll.normalizedPosition = new Vector2( 0, 1 );
		}
	}
}
