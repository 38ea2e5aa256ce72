/*
 * Builds one shop slot by cloning a shop item prefab and its unlocked-item button prefab under
 * this object, both at the local origin so they overlap. The item clone is told its panel, scroll
 * list and page. It is linked to the unlocked button when it carries a ShopItemUnlockable. When a
 * sound manager exists, both clones' click sounds are swapped for sources from that manager.
 */
using System;
using UnityEngine;


public class ShopScreenComponent : MonoBehaviour {
	private ShopItemBase m_shop_item;
	private UnlockedShopItem m_unlocked_shop_item;

	public void init(ShopItemBase shop_item_base, UnlockedShopItem unlocked_shop_item, ShopScreenPanel parent_panel, UIScrollList parent_scroll_list, int page_number) {
		// If either prefab is null the slot stays empty and both fields stay null.
		if (shop_item_base != null && unlocked_shop_item != null) {
			m_shop_item = ((GameObject)UnityEngine.Object.Instantiate(shop_item_base.gameObject)).GetComponent<ShopItemBase>();
			m_shop_item.transform.parent = base.transform;
			m_shop_item.transform.localPosition = Vector3.zero;
			m_shop_item.set_parent_panel(parent_panel);
			m_shop_item.set_parent_scroll_list(parent_scroll_list);
			m_shop_item.set_page_number(page_number);
		
		
			m_unlocked_shop_item = ((GameObject)UnityEngine.Object.Instantiate(unlocked_shop_item.gameObject)).GetComponent<UnlockedShopItem>();
			m_unlocked_shop_item.transform.parent = base.transform;
			m_unlocked_shop_item.transform.localPosition = Vector3.zero;
			
			ShopItemUnlockable shop_item_unlockable = m_shop_item.GetComponent<ShopItemUnlockable>();
			if (shop_item_unlockable != null) {
				shop_item_unlockable.set_unlocked_button(m_unlocked_shop_item);
			}

			SoundManagerPaplinko sound_manager = SoundManagerPaplinko.get_instance();
			if (sound_manager) {
				UIButton ui_button = m_shop_item.GetComponent<UIButton>();
				if (ui_button != null) {
					ui_button.soundOnClick = sound_manager.get_audio_source_from_prefab(ui_button.soundOnClick);
				}
				
				m_unlocked_shop_item.soundToPlay = sound_manager.get_audio_source_from_prefab(m_unlocked_shop_item.soundToPlay);
			}
		}
	}
}
