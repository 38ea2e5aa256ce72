/*
 * Toggle button for an owned shop item that can be equipped. init registers the button with a
 * ShopItemGroup keyed by its unlock type. Tapping one item deactivates the others in that group,
 * and marks this one current through its label and sprite animations. Subclasses report through
 * is_on whether the item is the one in use, and check_checkbox marks it on that basis.
 */
using UnityEngine;

public abstract class UnlockedShopItem : UIStateToggleBtn {
	[SerializeField]
	protected int m_shop_item_id;
	
	[SerializeField]
	protected int m_unlock_index;
	
	/// <summary>
	/// UNLOCK_NONE is -1 and the real types count from 0, so UNLOCK_SIZE equals the number of real
	/// types, 4.
	/// </summary>
	public enum UnlockTypes {
		UNLOCK_NONE = -1,
		
		UNLOCK_BACKGROUND = 0,
		UNLOCK_CONSUMABLE,
		UNLOCK_PEGGLE_BOARD,
		UNLOCK_PUZZLE,
		
		UNLOCK_SIZE
	};
	[SerializeField]
	protected UnlockTypes m_unlock_type = UnlockTypes.UNLOCK_NONE;
	
	[SerializeField]
	protected PackedSprite[] m_equip_togglable_sprites;
	
	[SerializeField]
	protected TextMesh m_equip_checkbox_text_mesh;
	/// <summary>
	/// Index 0 is the label for a selectable item and index 1 the label for the current one.
	/// </summary>
	[SerializeField]
	protected string[] m_equip_checkbox_text = new string[] {"Select", "Current"};
	
	[SerializeField]
	protected bool m_default_item_in_set = false;
	
	protected ShopItemGroup m_group;
	protected bool m_is_active = false;
	protected bool m_can_be_active = true;
	
	protected string m_product_name = string.Empty;
	
	public virtual void init(string product_name) {
		this.SetInputDelegate(this.turn_on_off_item_delegate);
		m_product_name = product_name;
		
		// m_group must be set here before any tap, since turn_on_off_item uses it without a null
		// check.
		m_group = ShopItemGroup.add_to_group(this, (int)m_unlock_type);
		
		SetToggleState(1);
		
		if (m_equip_checkbox_text_mesh) {
			m_equip_checkbox_text_mesh.text = m_equip_checkbox_text[0];
		}
	}
	
	public void set_active(bool active) {
		m_can_be_active = active;
	}

	public string get_product_name() {
		return m_product_name;
	}
	
	public int get_unlocked_item_index() {
		return m_unlock_index;
	}
	
	public int get_unlocked_item_identifier() {
		return m_shop_item_id;
	}
	
	public UnlockTypes get_unlock_item_type() {
		return m_unlock_type;
	}
	
	public bool is_default() {
		return m_default_item_in_set;
	}
	
	private void turn_on_off_item_delegate(ref POINTER_INFO ptr) {
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			turn_on_off_item();
		}
	}
	
	public virtual void turn_on_off_item() {
		// Tapping an item that is already current does nothing.
		if (!m_is_active) {
			m_group.deactivate_all_but(this);
			set_icons_active(true);
		}
	}
	
	protected virtual bool is_on() {
		return false;
	}
	
	public void set_icons_active(bool active) {
		// The object is activated in both branches, so an item switched off stays visible.
		gameObject.SetActive(true);
		
		m_is_active = active;
		if (active) {
			SetToggleState("True");
			if (m_equip_checkbox_text_mesh) {
				m_equip_checkbox_text_mesh.text = m_equip_checkbox_text[1];
			}
			foreach (PackedSprite sprite in m_equip_togglable_sprites) {
				if (sprite) {
					sprite.gameObject.SetActive(true);
					sprite.PlayAnim(1);
                }
			}
		}
		else {
			SetToggleState("False");
			if (m_equip_checkbox_text_mesh) {
				m_equip_checkbox_text_mesh.text = m_equip_checkbox_text[0];
			}
			foreach (PackedSprite sprite in m_equip_togglable_sprites) {
				if (sprite) {
					sprite.gameObject.SetActive(true);
					sprite.StopAnim();
				}
			}
		}
	}
	
	protected override void OnEnable() {
		// After set_active(false), enabling the object turns it straight back off.
		if (!m_can_be_active) {
			gameObject.SetActive(false);
		}
		else {
			base.OnEnable();
		}
	}
	
	public void check_checkbox() {
		if (is_on()) {
			set_icons_active(true);
		}
	}

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Every destroyed item calls ShopItemGroup.empty_static_variables, not only the last one
        // in a group.
        ShopItemGroup.empty_static_variables();
    }
}
