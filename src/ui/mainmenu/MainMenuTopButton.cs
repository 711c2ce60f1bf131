/*
 * Shows this object only while the current submenu is in validSubMenus, and rechecks on each
 * submenu change event. On destroy it detaches from the event if the menu singleton is still
 * awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace cymerel.ui.mainmenu
{
	public class MainMenuTopButton : MonoBehaviour
	{
		public List<MainMenuUI.Submenu> validSubMenus;

		private void Start()
		{
			Singleton<MainMenuUI>.Instance.OnSubmenuChanged += InstanceOnOnSubmenuChanged;
		}

		private void OnDestroy()
		{
			if ( Singleton<MainMenuUI>.IsAwake )
			{
				Singleton<MainMenuUI>.Instance.OnSubmenuChanged -= InstanceOnOnSubmenuChanged;
			}
		}

		private void InstanceOnOnSubmenuChanged( MainMenuUI.Submenu sm )
		{
			gameObject.SetActive( validSubMenus.Any( i => i == sm ) );
		}

		private void Update()
		{
		}
	}
}
