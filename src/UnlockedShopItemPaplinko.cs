/*
 * Binds an unlocked item to the game's managers by unlock type. Equipping it passes m_unlock_index
 * to the switch method of the background, ball or board manager. is_on compares that index with
 * the manager's current index.
 */
using UnityEngine;


public class UnlockedShopItemPaplinko : UnlockedShopItem {
	public override void turn_on_off_item() {
		base.turn_on_off_item();
		
		// UNLOCK_PUZZLE and UNLOCK_NONE have no case here, so such items only change their toggle
		// state.
		switch(m_unlock_type) {
		case UnlockTypes.UNLOCK_BACKGROUND:
			BackgroundManager background_mgr = BackgroundManager.get_instance();
			if (background_mgr) {
				background_mgr.switch_background(m_unlock_index);
			}
			break;
		case UnlockTypes.UNLOCK_CONSUMABLE:
			PaplinkoManager paplinko_mgr = PaplinkoManager.get_instance();
			if (paplinko_mgr) {
				paplinko_mgr.switch_paplinko_balls(m_unlock_index);
			}
			break;
		case UnlockTypes.UNLOCK_PEGGLE_BOARD:
			PeggleManager peggle_mgr = PeggleManager.get_instance();
			if (peggle_mgr) {
				peggle_mgr.switch_peggle_boards(m_unlock_index);
			}
			break;
		}
	}
	
	protected override bool is_on() {
		switch(m_unlock_type) {
		case UnlockTypes.UNLOCK_BACKGROUND:
			BackgroundManager background_mgr = BackgroundManager.get_instance();
			if (background_mgr) {
				return m_unlock_index == background_mgr.get_current_index();
			}
			break;
		case UnlockTypes.UNLOCK_CONSUMABLE:
			PaplinkoManager paplinko_mgr = PaplinkoManager.get_instance();
			if (paplinko_mgr) {
				return m_unlock_index == paplinko_mgr.get_current_index();
			}
			break;
		case UnlockTypes.UNLOCK_PEGGLE_BOARD:
			PeggleManager peggle_mgr = PeggleManager.get_instance();
			if (peggle_mgr) {
				return m_unlock_index == peggle_mgr.get_current_index();
			}
			break;
		}
		// Reached for unmatched types or a missing manager; the base returns false, so the item is
		// not marked current.
		return base.is_on();
	}
}
