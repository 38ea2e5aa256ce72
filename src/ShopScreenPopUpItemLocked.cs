/*
 * Pop-up explaining why a shop item is locked. Every overload funnels into the three-argument
 * form, which acts only while the pop-up is hidden. It shows the icon and strings for the given
 * lock type and hides the icons of the other types. It fills the required-value text with a level
 * number or a name.
 */
using System;
using UnityEngine;

public class ShopScreenPopUpItemLocked : MonoBehaviour {
	[SerializeField]
	private GameObject m_prizeline_icon;
	[SerializeField]
	private GameObject m_puzzle_piece_icon;
	[SerializeField]
	private GameObject m_level_locked_icon;
	[SerializeField]
	private GameObject m_paplinko_bucks_locked_icon;
	
	[SerializeField]
	private TextMesh m_title_text_mesh;
	[SerializeField]
	private TextMesh m_upper_description_mesh;
	[SerializeField]
	private TextMesh m_lower_description_mesh;
	
	[SerializeField]
	private TextMesh m_level_locked_text_mesh;
	[SerializeField]
	private TextMesh m_required_level_text_mesh;
	
	[SerializeField]
	private UIButton m_buy_paplino_bucks_button;
	
	/// <summary>
	/// Designer-set title and two description lines for one lock type.
	/// </summary>
	[Serializable]
	private class ItemLockedStrings {
		public string m_title = "title";
		public string m_upper_description = "upper description";
		public string m_lower_description = "lower description";
	}
	
	[SerializeField]
	private ItemLockedStrings m_prizeline_locked_strings;
	[SerializeField]
	private ItemLockedStrings m_level_locked_strings;
	[SerializeField]
	private ItemLockedStrings m_puzzle_locked_strings;
	[SerializeField]
	private ItemLockedStrings m_paplinko_bucks_locked_strings;
	[SerializeField]
	private ItemLockedStrings m_power_locked_strings;
	
	private ShopScreen m_shop_screen;
	
	public void init(ShopScreen shop_screen) {
		m_shop_screen = shop_screen;
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Defaults to level 0 and an empty name.
	/// </summary>
	public void display_item_locked(ShopScreen.LockType lock_type) {
		display_item_locked(lock_type, 0);
	}

	public void display_item_locked(ShopScreen.LockType lock_type, int required_level) {
		display_item_locked(lock_type, required_level, string.Empty);
	}

	public void display_item_locked(ShopScreen.LockType lock_type, string required_name) {
		display_item_locked(lock_type, 0, required_name);
	}
	
	public void display_item_locked(ShopScreen.LockType lock_type, int required_level, string required_name) {
		// While the pop-up is already showing, a second call is ignored, so its content cannot
		// change until dismiss_screen runs.
		if (!gameObject.activeInHierarchy) {
			if (m_shop_screen) {
				m_shop_screen.set_display_pop_up_screen(true);
			}

			gameObject.SetActive(true);
			
			// Stays null for a lock type with no branch below; the title and description texts
			// then keep whatever they showed last.
			ItemLockedStrings item_locked_strings = null;

			// The lock-type checks below run in sequence: a non-matching check hides its own icon,
			// and the matching one picks its strings and sets the required text.
			if (lock_type != ShopScreen.LockType.Level_Locked) {
				if (m_level_locked_icon) {
					m_level_locked_icon.SetActive(false);
				}
				if (m_required_level_text_mesh) {
					m_required_level_text_mesh.text = string.Empty;
				}
			}
			else {
				item_locked_strings = m_level_locked_strings;
				if (m_level_locked_icon) m_level_locked_icon.SetActive(true);
				if (m_level_locked_text_mesh) {
					Player player = Player.get_instance();
					if (player) {
						// Shows the player's current level beside the required one, for example 3
						// against a required 5.
						m_level_locked_text_mesh.text = player.get_current_level().ToString();
					}
				}
				if (m_required_level_text_mesh) {
					m_required_level_text_mesh.text = required_level.ToString();
				}
			}
			
			if (lock_type != ShopScreen.LockType.Prizeline_Locked) {
				if (m_prizeline_icon) {
					m_prizeline_icon.SetActive(false);
				}
			}
			else {
				item_locked_strings = m_prizeline_locked_strings;
				if (m_prizeline_icon) m_prizeline_icon.SetActive(true);
				if (m_required_level_text_mesh) {
					m_required_level_text_mesh.text = required_name;
				}
			}
			
			if (lock_type != ShopScreen.LockType.Puzzle_Locked) {
				if (m_puzzle_piece_icon) {
					m_puzzle_piece_icon.SetActive(false);
				}
			}
			else {
				item_locked_strings = m_puzzle_locked_strings;
				if (m_puzzle_piece_icon) m_puzzle_piece_icon.SetActive(true);
				if (m_required_level_text_mesh) {
					m_required_level_text_mesh.text = required_name;
				}
			}
			
			// The buy button is shown only for this lock type.
			if (lock_type != ShopScreen.LockType.Paplinko_Buck_Locked) {
				if (m_paplinko_bucks_locked_icon) {
					m_paplinko_bucks_locked_icon.SetActive(false);
				}
				if (m_buy_paplino_bucks_button) {
					m_buy_paplino_bucks_button.gameObject.SetActive(false);
				}
			}
			else {
				item_locked_strings = m_paplinko_bucks_locked_strings;
				if (m_paplinko_bucks_locked_icon) m_paplinko_bucks_locked_icon.SetActive(true);
				if (m_buy_paplino_bucks_button) m_buy_paplino_bucks_button.gameObject.SetActive(true);
				if (m_required_level_text_mesh) {
					m_required_level_text_mesh.text = required_name;
				}
			}
			
			// Power locks reuse the currency-locked icon that the check above hid, but only when
			// that icon is assigned; without it, the power strings and the name are not applied
			// either.
			if (m_paplinko_bucks_locked_icon && lock_type == ShopScreen.LockType.Power_Locked) {
				m_paplinko_bucks_locked_icon.SetActive(true);
				item_locked_strings = m_power_locked_strings;
				if (m_required_level_text_mesh) {
					m_required_level_text_mesh.text = required_name;
				}
			}
			
			if (item_locked_strings != null) {
				if (m_title_text_mesh) {
					m_title_text_mesh.text = item_locked_strings.m_title;
				}
				if (m_upper_description_mesh) {
					m_upper_description_mesh.text = item_locked_strings.m_upper_description;
				}
				if (m_lower_description_mesh) {
					m_lower_description_mesh.text = item_locked_strings.m_lower_description;
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike the base pop-up's deactivate_screen, this does not destroy the selected icon.
	/// </summary>
	public virtual void dismiss_screen() {
		if (m_shop_screen) {
			m_shop_screen.set_display_pop_up_screen(false);
		}
	
		if (gameObject.activeInHierarchy) {
			gameObject.SetActive(false);
		}
	}
}
