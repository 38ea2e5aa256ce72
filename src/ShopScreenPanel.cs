/*
 * Fills the shop scroll list with pages of two slots each, built from the serialized item pairs.
 * init can first splice a second item list into the first, then walks the list two at a time and
 * creates one page per pair. A slot past the end of the list gets the coming-soon prefab and is
 * not initialised. Every created slot is also kept in m_shop_components at its flat index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ShopScreenPanel : MonoBehaviour {
	[SerializeField]
	private UIListItemContainer m_page_prefab;
	[SerializeField]
	private ShopScreenComponent m_shop_component_prefab;
	[SerializeField]
	private ShopScreenComponent m_coming_soon_prefab;
	[SerializeField]
	private UIScrollList m_shop_screen_scroll_list;

	[SerializeField]
	private ShopPanelItem[] m_shop_panel_items;

	[SerializeField]
	private ShopPanelItem[] m_amazon_shop_panel_items;
	[SerializeField]
	private int m_amazon_items_start_index;
	
	[SerializeField]
	private float m_component_spacing = 6.2f;
	
	private ShopScreenComponent[] m_shop_components;

	[Serializable]
	private class ShopPanelItem {
		public ShopItemBase shop_item_base;
		public UnlockedShopItem unlocked_shop_item;
	}

	public void init() {
		if (Platforms.IsAmazon) {
			List<ShopPanelItem> new_list = new List<ShopPanelItem>(m_shop_panel_items);
			// The extra items are inserted at the configured start index, which must lie between 0
			// and the list length or InsertRange throws.
			new_list.InsertRange(m_amazon_items_start_index, m_amazon_shop_panel_items);
			m_shop_panel_items = new_list.ToArray();
		}

		base.gameObject.SetActive(true);
		if (m_shop_screen_scroll_list != null) {
			List<UIListItemContainer> item_list = new List<UIListItemContainer>();
			int num_items_per_row = 2;
			// Example: 5 items give ceil(5 / 2) = 3 pages and 6 slots, and the sixth slot is a
			// coming-soon slot.
			int num_pages = Mathf.CeilToInt((float)m_shop_panel_items.Length / (float)num_items_per_row);
			m_shop_components = new ShopScreenComponent[num_pages * num_items_per_row];
			for (int i = 0; i < num_pages; i++) {
				UIListItemContainer page = UnityEngine.Object.Instantiate(m_page_prefab) as UIListItemContainer;
				for (int x = 0; x < num_items_per_row; x++) {
					if (i * num_items_per_row + x < m_shop_panel_items.Length) {
						ShopScreenComponent shop_screen_component = UnityEngine.Object.Instantiate(m_shop_component_prefab) as ShopScreenComponent;
						shop_screen_component.transform.parent = page.transform;
						// x = 0 gives a y offset of +spacing and x = 1 gives -spacing, so the
						// first slot of a page sits above the second.
						shop_screen_component.transform.localPosition = -Vector3.up * ((x % num_items_per_row) * 2 - 1) * m_component_spacing;
						shop_screen_component.init(m_shop_panel_items[i * num_items_per_row + x].shop_item_base, m_shop_panel_items[i * num_items_per_row + x].unlocked_shop_item, this, m_shop_screen_scroll_list, i);
						m_shop_components[i * num_items_per_row + x] = shop_screen_component;
					}
					else {
						ShopScreenComponent shop_screen_component = UnityEngine.Object.Instantiate(m_coming_soon_prefab) as ShopScreenComponent;
						shop_screen_component.transform.parent = page.transform;
						shop_screen_component.transform.localPosition = -Vector3.up * ((x % num_items_per_row) * 2 - 1) * m_component_spacing;
						m_shop_components[i * num_items_per_row + x] = shop_screen_component;
					}
				}
				item_list.Add(page);
			}
			for (int i = 0; i < item_list.Count; i++) {
				m_shop_screen_scroll_list.AddItem(item_list[i]);
			}
		}
	}
}
