/*
 * Builds the shop's powers list from the bonus list, as scroll list pages with two slots each.
 * Each slot gets an initialised EffectButton or a coming-soon placeholder. It then registers for
 * shop panel changes and premium currency changes, so every button re-checks whether it can be
 * used.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectsScreen : MonoBehaviour
{
    [SerializeField]
    private UIListItemContainer m_page_prefab = null;
    [SerializeField]
    private EffectButton m_effect_button_prefab = null;
    [SerializeField]
    private GameObject m_coming_soon_prefab = null;
    [SerializeField]
    private UIScrollList m_scroll_list = null;


    [SerializeField]
    private BonusItem[] m_effects;


    BonusManagerPaplinko m_bonus_manager;
    EffectButton[] m_effect_buttons;

    [SerializeField]
    private float m_component_spacing = 6.2f;

    public void init(BonusManagerPaplinko bonus_manager, Player player, GameUIManagerPaplinko game_ui_manager)
    {
        m_bonus_manager = bonus_manager;
        // Uses the manager's list when it has one; otherwise keeps the serialized list.
        m_effects = m_bonus_manager.BonusItems != null ? m_bonus_manager.BonusItems : m_effects;

        gameObject.SetActive(true);

        if (m_scroll_list != null)
        {
            List<UIListItemContainer> containers = new List<UIListItemContainer>();

            // Two effects per page: 5 effects give ceil(2.5) = 3 pages, and the second slot of the
            // last page, index 5, gets the coming-soon placeholder.
            int num_pages = Mathf.CeilToInt(m_effects.Length / 2.0f);

            // Indexed like the effects, so m_effect_buttons[k] belongs to m_effects[k].
            m_effect_buttons = new EffectButton[m_effects.Length];

            // create scroll list items
            for(int i = 0; i < num_pages; ++i)
            {
                UIListItemContainer page = (UIListItemContainer)Instantiate(m_page_prefab);

                // create buttons for page
                for(int j = 0; j < 2; ++j)
                {
                    if (i * 2 + j < m_effects.Length)
                    {
                        EffectButton button = (EffectButton)Instantiate(m_effect_button_prefab);
                        button.transform.parent = page.transform;
                        // Slot 0 sits m_component_spacing above the page centre and slot 1 the
                        // same distance below, e.g. +6.2 and -6.2 with the default spacing.
                        button.transform.localPosition = -Vector3.up * ((j % 2) * 2 - 1) * m_component_spacing;
                        button.init(m_effects[i * 2 + j], bonus_manager, player);
                        m_effect_buttons[i*2+j] = button;
                    }
                    else
                    {
                        GameObject coming_soon_icon = (GameObject)Instantiate(m_coming_soon_prefab);
                        coming_soon_icon.transform.parent = page.transform;
                        coming_soon_icon.transform.localPosition = -Vector3.up * ((j % 2) * 2 - 1) * m_component_spacing;
                    }
                }

                containers.Add(page);
            }

            // add items to scroll list
            for (int i = 0; i < containers.Count; i++)
            {
                m_scroll_list.AddItem(containers[i]);
            }
        }
        else
        {
            // With no scroll list, no buttons are made, no callbacks are registered and
            // m_effect_buttons stays unassigned.
            return;
        }

        game_ui_manager.register_panel_change_delegate(update_button_states, GameUIManager.PanelChange.PANEL_SHOP);

        player.register_premium_currency_changed_callback(update_button_states);
        
    }

    /// <summary>
    /// delta is not read; every existing button simply re-runs update_button_state.
    /// </summary>
    public void update_button_states(int delta)
    {
        for (int i = 0; i < m_effect_buttons.Length; i++)
        {
            if (m_effect_buttons[i] != null)
            {
                m_effect_buttons[i].update_button_state();
            }
        }
    }

    /// <summary>
    /// Parameterless form, registered for the shop panel change.
    /// </summary>
    public void update_button_states()
    {
        update_button_states(0);
    }
}
