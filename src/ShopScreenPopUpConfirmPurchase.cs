/*
 * Confirmation pop-up for buying the shop screen's selected item. display_confirm_purchase_item
 * shows the cost, the player's balance in that currency and the selected icon, which is moved
 * under this pop-up. confirm_purchase_item then spends the currency, unlocks or applies the item,
 * and logs a metrics event. It hides through deactivate_screen, which also destroys that icon.
 * cancel_purchase_item only hides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopScreenPopUpConfirmPurchase : ShopScreenPopUpBase {
	[SerializeField]
	private TextMesh m_current_currency_text_mesh;
	
	[SerializeField]
	private ShopScreenPopUpBase.ShopScreenCurrencyIconDescription[] m_currency_icon_list;
	
	[SerializeField]
	private string m_confirm_purchase_prefix = "x ";

	public void display_confirm_purchase_item(int item_cost, ShopItemBase.CurrencyType currency_type) {
		if (m_shop_screen) {
			m_shop_screen.set_display_pop_up_screen(true);
		}
	
		if (m_screen_main_text_mesh) {
			// With the default prefix, a cost of 50 reads "x 50".
			m_screen_main_text_mesh.text = m_confirm_purchase_prefix + item_cost;
		}
	
		if (m_current_currency_text_mesh) {
			if (currency_type == ShopItemBase.CurrencyType.BONUS_CURRENCY) {
				Player player = Player.get_instance();
				if (player) {
					m_current_currency_text_mesh.text = player.get_current_bonus_currency().ToString();
				}
			}
			else if (currency_type == ShopItemBase.CurrencyType.PREMIUM_CURRENCY) {
				Player player = Player.get_instance();
				if (player) {
					m_current_currency_text_mesh.text = player.get_current_premium_currency().ToString();
				}
			}			
		}
		
		if (m_shop_screen) {
			GameObject icon = m_shop_screen.get_currently_selected_icon();
			if (icon) {
				// The icon is reparented, so it leaves its previous parent. Its child TextMesh
				// objects are then moved by -1 on local z, and each further call on the same icon
				// shifts them by another -1.
				icon.transform.parent = m_icon_location.transform;
				icon.transform.localPosition = Vector3.zero;
				foreach (Transform t in icon.transform) {
					TextMesh tm = t.gameObject.GetComponent<TextMesh>();
					if (tm != null) {
						tm.transform.localPosition += new Vector3(0, 0, -1);
					}
				}
			}
		}
		
		gameObject.SetActive(true);
		
		foreach (ShopScreenPopUpBase.ShopScreenCurrencyIconDescription icon_description in m_currency_icon_list) {
			icon_description.show_icons(icon_description.currency_type == currency_type);
		}
	}
	
	public void confirm_purchase_item() {
		// If the pop-up is hidden or there is no screen, nothing is bought, but the pop-up is
		// still hidden below.
		if (gameObject.activeInHierarchy && m_shop_screen != null) {
			ShopItemBase shop_item = m_shop_screen.get_currently_selected_item();
			if (shop_item != null) {
				bool did_purchase = false;
				
				Player player = Player.get_instance();
				ShopItemBase.CurrencyType currency_type = shop_item.get_currency_type();

				UnlockedShopItem.UnlockTypes unlock_type = shop_item.get_unlock_type();

                int currency_cost = shop_item.get_currency_cost();

                string product_name = UnityHelper.remove_whitespace(shop_item.get_product_name());
				
				// Currency is spent only after the can_spend check passes; if it fails,
				// did_purchase stays false and the pop-up just closes.
				if (currency_type == ShopItemBase.CurrencyType.BONUS_CURRENCY) {
					if (player != null && player.can_spend_bonus_currency_amount(currency_cost)) {
						player.actually_spend_bonus_amount(currency_cost);
						did_purchase = true;

						if (unlock_type == UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE) {
							track_shop_purchase_metrics("Coins", "Character", product_name, currency_cost);
						}
						else if (unlock_type == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND) {
							track_shop_purchase_metrics("Coins", "Background", product_name, currency_cost);
						}
						else if (shop_item.name.Contains("PaplinkoBall")) {
							track_shop_purchase_metrics("Coins", "Balls", product_name, currency_cost);
						}
					}
				}
				else if (currency_type == ShopItemBase.CurrencyType.PREMIUM_CURRENCY && player != null && player.can_spend_premium_currency_amount(currency_cost)) {
					player.actually_spend_premium_amount(currency_cost);
					did_purchase = true;

					if (unlock_type == UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE) {
						track_shop_purchase_metrics("PaplinkoBucks", "Character", product_name, currency_cost);
					}
					else if (unlock_type == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND) {
						track_shop_purchase_metrics("PaplinkoBucks", "Background", product_name, currency_cost);
					}
				}
				
				if (did_purchase) {
					// Repeatable items run their action on each purchase, while one-time items are
					// marked unlocked, turned on and saved through the screen.
					if (!shop_item.does_unlock_once()) {
						shop_item.invoke_method();
					}
					else {
						shop_item.set_unlock_state(true);
						shop_item.turn_on();
						m_shop_screen.set_saved_unlock(shop_item, true);
					}
					
					if (m_shop_screen != null) {
						m_shop_screen.confirm_purchase_item();
					}
				}
			}
		}
		
		gameObject.SetActive(false);
		
		deactivate_screen();
	}
	
	
	/// <summary>
	/// Sends one "Spent" event in the "Resources" category at Powerup level. The currency label is
	/// the subtype, the source and product name go in as data, and the cost is the value.
	/// </summary>
	private void track_shop_purchase_metrics(string resource_subtype, string spend_source, string product_name, int currency_cost) {
		//track the event that the player bought something
		MetricsManager metrics_mgr = Singleton<MetricsManager>.Instance;

		string event_type = "Spent";
		string event_category = "Resources";

		Dictionary<string, string> event_data = new Dictionary<string, string>();
		event_data.Add("Source", spend_source);
		event_data.Add("Name", UnityHelper.remove_whitespace(product_name));
		metrics_mgr.track_event(new MetricEventData(event_type, event_category, resource_subtype, event_data, currency_cost), MetricsLevel.Powerup);
	}


	public void cancel_purchase_item() {
		deactivate_screen();
	}
}
