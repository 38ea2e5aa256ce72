/*
 * Pop-up shown when the player cannot pay. It does not derive from ShopScreenPopUpBase but mirrors
 * its init and hide steps, and it destroys no icon on dismiss.
 */
using UnityEngine;

public class ShopScreenPopUpCannotAfford : MonoBehaviour {
	[SerializeField]
	private TextMesh m_price_text_mesh;
	[SerializeField]
	private ShopScreenPopUpBase.ShopScreenCurrencyIconDescription[] m_currency_icon_list;

	private ShopScreen m_shop_screen;
	
	public void init(ShopScreen shop_screen) {
		m_shop_screen = shop_screen;
		gameObject.SetActive(false);
	}
	
	public void display_cannot_afford_screen(ShopItemBase.CurrencyType currency_type) {
		if (m_shop_screen) {
			m_shop_screen.set_display_pop_up_screen(true);
		}
	
		gameObject.SetActive(true);
		if (m_price_text_mesh) {
			// Despite the field's name, this shows the player's current balance in the given
			// currency, not a price; any other currency type leaves the old text in place.
			if (currency_type == ShopItemBase.CurrencyType.BONUS_CURRENCY) {
				Player player = Player.get_instance();
				if (player) {
					m_price_text_mesh.text = player.get_current_bonus_currency().ToString();
				}
			}
			else if (currency_type == ShopItemBase.CurrencyType.PREMIUM_CURRENCY) {
				Player player = Player.get_instance();
				if (player) {
					m_price_text_mesh.text = player.get_current_premium_currency().ToString();
				}
			}
		}
		// Only the icon sets whose currency matches are shown and the rest are hidden; every entry
		// in the array is dereferenced without a null check.
		foreach (ShopScreenPopUpBase.ShopScreenCurrencyIconDescription icon_description in m_currency_icon_list) {
			icon_description.show_icons(icon_description.currency_type == currency_type);
		}
	}
	
	public void dismiss_screen() {
		if (m_shop_screen) {
			m_shop_screen.set_display_pop_up_screen(false);
		}
	
		if (gameObject.activeInHierarchy) {
			gameObject.SetActive(false);
		}
	}
}
