/*
 * Drives one achievement row: title, value, description, and a progress readout made of an icon, a
 * percent label and a CircleMesh. A progress update can flip the row to completed, and that change
 * is one-way. Completion swaps in the unlocked description and plays the sprite animations. It
 * also asks the UI manager to call achievement_panel_open the next time the achievements panel
 * opens, which replays the animations once.
 */
using UnityEngine;

public class AchievementUIComponent : MonoBehaviour
{
    [SerializeField]
    TextMesh m_title_text_mesh;
    [SerializeField]
    TextMesh m_description_text_mesh;
    [SerializeField]
    TextMesh m_value_text_mesh;
    [SerializeField]
    TextMesh m_percent_text_mesh;
    [SerializeField]
    GameObject m_icon;
    [SerializeField]
    CircleMesh m_progress_circle = null;

    [SerializeField]
    PackedSprite[] m_sprite_list = null;

    /// <summary>
    /// Both descriptions are kept so set_achievement_complete can switch the text between the
    /// locked and unlocked states after init.
    /// </summary>
    private string m_pre_unlocked_description;
    private string m_post_unlocked_description;
    private bool m_completed = false;

    /// <summary>
    /// Shows the locked description; the unlocked one appears only after
    /// set_achievement_complete(true) runs. Any text mesh that is not assigned is skipped.
    /// </summary>
    public void init(string title, string pre_unlock_description, string post_unlock_description, int achievement_value)
    {
        m_pre_unlocked_description = pre_unlock_description;
        m_post_unlocked_description = post_unlock_description;

        if(m_title_text_mesh)
        {
            m_title_text_mesh.text = title;
        }

        if (m_value_text_mesh)
        {
            m_value_text_mesh.text = achievement_value.ToString();
        }

        if (m_description_text_mesh)
        {
            m_description_text_mesh.text = m_pre_unlocked_description;
        }
    }

    /// <summary>
    /// Progress at or below zero, or any progress once completed, shows the icon with no percent;
    /// otherwise above zero hides the icon and shows a floored percent, e.g. 0.375 shows "37%"
    /// and 0.05 shows "05%".
    /// </summary>
    public void set_achievement_progress(float progress)
    {
        if (progress > 0 && !m_completed)
        {
            if (m_icon != null)
            {
                m_icon.GetComponent<Renderer>().enabled = false;
            }

            if (m_percent_text_mesh != null)
            {
                m_percent_text_mesh.text = Mathf.FloorToInt(progress * 100.0f).ToString("00") + "%";
            }

            // Runs after the percent text is written. So a progress of 1 or more ends with the
            // percent label empty and the icon shown again, because the completed branch clears
            // the label and re-enables the icon.
            set_achievement_complete(progress >= 1.0f);
        }
        else
        {
            if (m_icon != null)
            {
                m_icon.GetComponent<Renderer>().enabled = true;
            }

            if (m_percent_text_mesh != null)
            {
                m_percent_text_mesh.text = string.Empty;
            }
        }

        // The circle gets the raw value in every branch; CircleMesh clamps it to 0..1, so 1.4
        // draws a full ring. Completion hides this circle's renderer.
        if (m_progress_circle != null)
        {
            m_progress_circle.set_percent_complete(progress);
        }
    }

    public void set_achievement_complete(bool completed)
    {
        // Once completed, later calls with either value do nothing, so a row never returns to the
        // locked state.
        if (m_completed)
        {
            return;
        }

        m_completed = completed;
        if (completed)
        {
            foreach (PackedSprite sprite in m_sprite_list)
            {
                sprite.gameObject.SetActive(true);
                sprite.PlayAnim(0);
            }

            GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            if (ui_manager)
            {
                // The registered handler removes itself when it runs, so the replay happens only
                // on the first opening of the achievements panel after completion.
                ui_manager.register_panel_change_delegate(achievement_panel_open, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
            }

            if (m_description_text_mesh)
            {
                m_description_text_mesh.text = m_post_unlocked_description;
            }

            if (m_progress_circle != null)
            {
                m_progress_circle.GetComponent<Renderer>().enabled = false;
            }
            if (m_icon != null)
            {
                m_icon.GetComponent<Renderer>().enabled = true;
            }

            if (m_percent_text_mesh != null)
            {
                m_percent_text_mesh.text = string.Empty;
            }
        }
        else
        {
            // Not completed: the sprites are made active but held on their static frame.
            foreach (PackedSprite sprite in m_sprite_list)
            {
                sprite.gameObject.SetActive(true);
                sprite.RevertToStatic();
            }

            if (m_description_text_mesh)
            {
                m_description_text_mesh.text = m_pre_unlocked_description;
            }
        }
    }

    public void achievement_panel_open()
    {
        GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (ui_manager)
        {
            // Unregisters first, so this handler fires only for the first panel opening after
            // completion.
            ui_manager.unregister_panel_change_delegate(achievement_panel_open, GameUIManager.PanelChange.PANEL_ACHIEVEMENTS);
        }

        //play the achievement
        foreach (PackedSprite sprite in m_sprite_list)
        {
            sprite.gameObject.SetActive(true);
            sprite.PlayAnim(0);
        }
    }
}
