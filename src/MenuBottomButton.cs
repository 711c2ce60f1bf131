/*
 * Tints this button with the main menu's active or passive colour, depending on whether its own
 * submenu is the current one. Clicking it switches the menu to that submenu, and the tint is
 * refreshed on each submenu change event.
 */
using cymerel.ui.mainmenu;
using UnityEngine;
using UnityEngine.UI;

namespace cymerel
{
	public class MenuBottomButton : MonoBehaviour
	{
		public MainMenuUI.Submenu submenu;

		private void Start()
		{
			Singleton<MainMenuUI>.Instance.OnSubmenuChanged += InstanceOnOnSubmenuChanged;
			GetComponent<Button>().onClick.AddListener( () => Singleton<MainMenuUI>.Instance.ChangeSubmenu( submenu ) );
			VisualUpdate();
		}

		private void InstanceOnOnSubmenuChanged( MainMenuUI.Submenu sm )
		{
			VisualUpdate();
		}

		private void VisualUpdate()
		{
			GetComponent<Image>().color = Singleton<MainMenuUI>.Instance.MySubmenu == submenu
				? Singleton<MainMenuUI>.Instance.buttonActive
				: Singleton<MainMenuUI>.Instance.buttonPassive;
		}

		private void Update()
		{
		}
	}
}
