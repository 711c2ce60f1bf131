/*
 * Sets a TextMeshPro title to a fixed label each time the main menu reports a submenu change. The
 * label is looked up in a dictionary keyed by the submenu value.
 */
using System.Collections.Generic;
using cymerel.ui.mainmenu;
using TMPro;
using UnityEngine;

namespace cymerel
{
	public class StartMenuTitleText : MonoBehaviour
	{
		private readonly Dictionary<MainMenuUI.Submenu, string> names = new Dictionary<MainMenuUI.Submenu, string>()
		{
			{ MainMenuUI.Submenu.main, "Cross Stitch Blitz" },
			{ MainMenuUI.Submenu.userpic, "Import" },
			{ MainMenuUI.Submenu.album, "My Works" }
		};

		private void Start()
		{
			Singleton<MainMenuUI>.Instance.OnSubmenuChanged += InstanceOnOnSubmenuChanged;
		}

		private void OnDestroy()
		{
		}

		private void InstanceOnOnSubmenuChanged( MainMenuUI.Submenu sm )
		{
			var t = GetComponent<TextMeshProUGUI>();
			Debug.Log( $"StartMenuTitleText: {sm} component: {t}" );
			t.text = names[sm];
		}
	}
}
