/*
 * Success pop-up. activate_purchase_successful shows it and starts a coroutine that writes the
 * item name and moves the selected icon under this pop-up. After m_display_success_time seconds it
 * calls deactivate_screen, which destroys that icon.
 */
using System.Collections;
using UnityEngine;


public class ShopScreenPopUpPurchaseSuccessful : ShopScreenPopUpBase {
	[SerializeField]
	private string m_purchase_successful_prefix = "You have successfully\npurchased";
	
	[SerializeField]
	private float m_display_success_time = 2.0f; //2 seconds

	public void activate_purchase_successful() {
		gameObject.SetActive(true);
		StartCoroutine(display_purchase_successful());
	}
	
	/// <summary>
	/// The wait and the hide still run when there is no shop screen.
	/// </summary>
	private IEnumerator display_purchase_successful() {
		if (m_shop_screen) {
			ShopItemBase shop_item = m_shop_screen.get_currently_selected_item();
			if (m_screen_main_text_mesh && shop_item) {
				m_screen_main_text_mesh.text = m_purchase_successful_prefix + "\n" + shop_item.get_product_name();
			}
			
			gameObject.SetActive(true);
			
			GameObject icon = m_shop_screen.get_currently_selected_icon();
			if (icon) {
				icon.transform.parent = m_icon_location.transform;
				icon.transform.localPosition = Vector3.zero;
			}
		}
		
		yield return new WaitForSeconds(m_display_success_time);
		
		deactivate_screen();
	}
}
