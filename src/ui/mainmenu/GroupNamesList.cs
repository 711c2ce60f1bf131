/*
 * Builds a row of rank labels, one per Add, and highlights the label for the ScrollSnap page the
 * user releases on. Add clones a hidden TextMeshPro template into its parent grid and records the
 * clone's RectTransform and the rank icon in two lists that share indices. OnRankChanged slides
 * the grid toward the selected label and recolours every label, line and icon.
 */
using System.Collections.Generic;
using cymerel.Scriptable;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace cymerel.ui.mainmenu
{
	public class GroupNamesList : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI tmpText;

		[SerializeField]
		private ScrollSnap _scrollSnap;

		[SerializeField]
		private Color ActiveText;

		[SerializeField]
		private Color NonActiveText;

		[SerializeField]
		private Color ActiveLine;

		[SerializeField]
		private Color NonActiveLine;

		private RectTransform grid;

		private List<Sprite> sprites = new List<Sprite>();

		private readonly List<RectTransform> names = new List<RectTransform>();

		private void Awake()
		{
			// The template's parent serves as the grid, so the clones sit beside the hidden
			// template.
			grid = tmpText.transform.parent.GetComponent<RectTransform>();
		}

		private void Start()
		{
			tmpText.gameObject.SetActive( false );

			_scrollSnap.onRelease.AddListener( OnRankChanged );
		}

		public void Add( RankAsset rank )
		{
			var t = Instantiate( tmpText );
			t.transform.SetParent( grid, false );
			t.text = rank.id;
			t.gameObject.SetActive( true );
			names.Add( t.GetComponent<RectTransform>() );
			sprites.Add( rank.icon );

			ScrollGrid(0);
			// Each Add resets the selection to the first rank.
			OnRankChanged( 0 );
		}

		private void ScrollGrid(float offset)
		{
			Canvas.ForceUpdateCanvases();
			Vector2 v = grid.anchoredPosition;
			// A negative offset moves the grid left from its half-width resting position.
			v.x = grid.rect.width / 2 + offset;
			grid.anchoredPosition = v;
		}

		private void OnRankChanged( int n )
		{
			Debug.Log( "Rank changed: " + n );
			
			
			Rect parentRect = grid.transform.parent.GetComponent<RectTransform>().rect;
			
			int count = names.Count;
			// Raising count to 2 keeps count-1 from being zero when there is one name or none.
			if ( count < 2 ) count = 2;
			
			// some kind of magin number, thanks to wide RectTransform
			float leftMoveScrollX = ( grid.rect.width + 10 - parentRect.width) * n / (count-1);
			// Example: a grid 1010 wide in a 400-wide parent with 5 names, rank 2, gives
			// (1010+10-400)*2/4 = 310, so ScrollGrid(-310) is called. A grid narrower than its
			// parent gives a negative value, which is clamped to 0.
			if (leftMoveScrollX < 0)
			{
				leftMoveScrollX = 0;
			}
			ScrollGrid(-leftMoveScrollX);
			
			for ( int i = 0; i < names.Count; i++ )
			{
				// Each label needs its line Image as child 0 and its icon Image as child 1.
				var line = names[i].GetChild(0).GetComponent<Image>();
				var icon = names[i].GetChild(1).GetComponent<Image>();

				icon.sprite = sprites[i];

				icon.color = n == i ? ActiveText : NonActiveText;
				line.color = n == i ? ActiveLine : NonActiveLine;
				names[i].GetComponent<TextMeshProUGUI>().color = n == i ? ActiveText : NonActiveText;
			}
		}
	}
}
