/*
 * Shared base for shop pop-ups. init stores the owning ShopScreen and hides the pop-up.
 * deactivate_screen tells the screen the pop-up is gone, hides it and asks the screen to destroy
 * the selected item's icon.
 */
using System;
using UnityEngine;

public abstract class ShopScreenPopUpBase : MonoBehaviour {
	[SerializeField]
	protected GameObject m_icon_location;
	[SerializeField]
	protected TextMesh m_screen_main_text_mesh;
	
	[Serializable]
	public class ShopScreenCurrencyIconDescription {
		public ShopItemBase.CurrencyType currency_type;
		public GameObject[] icon_list;
		
		/// <summary>
		/// Null entries in icon_list are skipped, so a slot in the list can be left empty.
		/// </summary>
		public void show_icons(bool show) {
			for (int pos = 0; pos < icon_list.Length; ++pos) {
				if (icon_list[pos]) {
					icon_list[pos].SetActive(show);
				}
			}
		}
	}
	
	protected ShopScreen m_shop_screen;
	
	public void init(ShopScreen shop_screen) {
		m_shop_screen = shop_screen;
		gameObject.SetActive(false);
	}
	
	public GameObject get_icon_location() {
		return m_icon_location;
	} 
	
	public virtual void deactivate_screen() {
		if (m_shop_screen) {
			m_shop_screen.set_display_pop_up_screen(false);
		}
	
		if (gameObject.activeInHierarchy) {
			gameObject.SetActive(false);
		}
		if (m_shop_screen) {
			m_shop_screen.destroy_currently_selected_icon();
		}
	}
}
