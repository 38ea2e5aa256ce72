/*
 * Hooks the achievements panel into the game UI manager when this object wakes, and exposes its
 * title, scroll list and panel through a static instance. Awake records the instance first because
 * attach_sound_assets checks it. It then hands the panel to the manager, repoints the panel-change
 * buttons, swaps button sounds for shared ones and finally reports the panel scene as loaded.
 */
using UnityEngine;

public class AchievementPanelMain : MonoBehaviour
{
    [SerializeField]
    private TextMesh m_achievements_title;
    [SerializeField]
    private UIScrollList m_achievements_scroll_list;
    [SerializeField]
    private GameObject m_achievements_panel;

    public TextMesh Achievements_Title { get { return m_achievements_title; } }
    public UIScrollList Achievements_Scroll_List { get { return m_achievements_scroll_list; } }
    public GameObject Achievements_Panel { get { return m_achievements_panel; } }

    /// <summary>
    /// Set in Awake with no check for an earlier one, so get_instance returns the last instance to
    /// wake, and null before any has woken.
    /// </summary>
    private static AchievementPanelMain s_instance = null;


    void Awake()
    {
        s_instance = this;
        GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
        if (game_ui_manager)
        {
            game_ui_manager.AddChild(m_achievements_panel);

            // Each UIBtnChangePanel inside the panel is given the UIPanelManager found on the game
            // UI manager's own object, so its panel switches go through that manager.
            UnityEngine.Component[] panel_buttons =  m_achievements_panel.GetComponentsInChildren<UIBtnChangePanel>();
            foreach (UIBtnChangePanel btn in panel_buttons)
            {
                UIPanelManager child_UI_panel_manager = (UIPanelManager)game_ui_manager.GetComponent(typeof(UIPanelManager));
                btn.panelManager = child_UI_panel_manager;
            }
            attach_sound_assets();

            game_ui_manager.invoke_panel_scene_loaded("Achievement_Panel");
        }
    }

    public static AchievementPanelMain get_instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Replaces each child button's click sound and each scroll arrow's sound with the sound
    /// manager's shared click source that holds the same clip, and keeps the original when none
    /// matches. Sharing matters because the manager's sound toggle mutes only its own click
    /// sources.
    /// </summary>
    public void attach_sound_assets()
    {
        //lazy loading sound asset attachment
        if (s_instance != null)
        {
            UIButton[] btns = Achievements_Panel.GetComponentsInChildren<UIButton>();
            if (btns != null)
            {
                foreach (UIButton btn in btns)
                {
                    if (btn != null)
                    {
                        if (btn.soundOnClick != null)
                        {
                            btn.soundOnClick = SoundManagerPaplinko.get_instance().get_audio_source_from_prefab(btn.soundOnClick);
                        }
                    }
                }
            }
            ScrollListArrows[] arrows = Achievements_Panel.GetComponentsInChildren<ScrollListArrows>();
            if (arrows != null)
            {
                foreach (ScrollListArrows arrow in arrows)
                {
                    if (arrow != null)
                    {
                        if (arrow.ButtonSound != null)
                        {
                            arrow.ButtonSound = SoundManagerPaplinko.get_instance().get_audio_source_from_prefab(arrow.ButtonSound);
                        }
                    }
                }
            }
        }
    }
    
}
