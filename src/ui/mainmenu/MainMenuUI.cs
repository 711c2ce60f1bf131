/*
 * Singleton main menu that holds the current submenu and announces each change through
 * OnSubmenuChanged. The Start coroutine waits for the end of a frame, then until CoreManager is
 * initialized. It then builds one group list and one name label per rank, selects the main submenu
 * and may open the shop once. ChangeSubmenu activates only the submenuItems child whose name
 * equals the enum name, then raises the event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using cymerel.Scriptable;
using cymerel.Utility;

namespace cymerel.ui.mainmenu
{
	[PrefabAttribute( "MainMenuUI" )]
	public class MainMenuUI : Singleton<MainMenuUI>
	{
		public delegate void OnSubmenuChangedDelegate( Submenu sm );

		public enum Submenu
		{
			main,

			userpic,
			album
		}

		[SerializeField]
		private PicturesGroupListUI prefabRankUi;

		[SerializeField]
		private Transform content;

		[SerializeField]
		private RanksListAsset ranks;

		[SerializeField]
		private QuantizationPaletteAsset defaultPalette;

		[SerializeField]
		private GroupNamesList _groupNamesList;

		[SerializeField]
		private Transform submenuItems;

		[SerializeField]
		public Color buttonActive;

		[SerializeField]
		public Color buttonPassive;

		public MainMenuUI()
		{
			MySubmenu = Submenu.main;
		}

		public Submenu MySubmenu { get; private set; }

		public event OnSubmenuChangedDelegate OnSubmenuChanged;

		private void Awake()
		{
			// Attached in Awake so that the analytics handler is already listening when Start
			// makes its first ChangeSubmenu call.
			OnSubmenuChanged += OnOnSubmenuChanged;
		}

		private void OnOnSubmenuChanged( Submenu sm )
		{
			switch ( sm )
			{
				case Submenu.main:
					AnalyticsController.Scene( "main" );
					break;
				case Submenu.userpic:
					AnalyticsController.Scene( "create" );
					break;
				case Submenu.album:
					AnalyticsController.Scene( "my_works" );
					break;
				default:
					throw new ArgumentOutOfRangeException( nameof( sm ), sm, null );
			}
		}

		private IEnumerator Start()
		{
			SetParent("Canvas UI");
			prefabRankUi.gameObject.SetActive( false );

			yield return new WaitForEndOfFrame();

			yield return new WaitUntil( () => CoreManager.IsInitialized );


			foreach ( RankAsset rank in ranks.ranks )
			{
				PicturesGroupListUI t = Instantiate( prefabRankUi );
				t.transform.SetParent( content, false );
				t.Init( rank );
				_groupNamesList.Add( rank );
			}

			ChangeSubmenu( Submenu.main );
			
			AdsManager.HideBanner();

			// The inventory value works as a once-only flag: it is set to 1 before the shop opens,
			// so the shop opens at most once.
			if ( PlayerInfo.Inventory.Get( "show_shop_at_start" ) == 0 )
			{	
				var v = Config.GetBool( "show_shop_at_start" );
				Dlog($"show_shop_at_start is: {v}");
				if ( v )
				{
					PlayerInfo.Inventory.Set( "show_shop_at_start", 1 );
					AnalyticsController.Scene( "show_shop_at_start" );
					Singleton<ShopUI>.Activate();	
				}
			}
		}

		public void ChangeSubmenu( Submenu submenu )
		{
			MySubmenu = submenu;
			Debug.Log( "Submenu:" + submenu );
			foreach ( Transform s in submenuItems )
			{
				// Children must be named exactly main, userpic or album to match
				// Submenu.ToString().
				s.gameObject.SetActive( s.gameObject.name == submenu.ToString() );
			}

			OnSubmenuChanged?.Invoke( MySubmenu );
		}
	}
}
