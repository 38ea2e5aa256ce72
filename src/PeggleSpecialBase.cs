/*
 * A special peg placed by PeggleManager. The three-argument init marks it special and drops any
 * pool, so destroy always falls back to Destroy, and PeggleBase.init skips the indestructible
 * material for it. The manager then calls init with the type and first-appearance flag, which runs
 * the do_init_logic hook and may show a help tip. When hit enough, turn_off_peggle plays the
 * disappear effect and asks the manager to set the type's spawn cooldown and destroy the peg.
 */
using UnityEngine;

public class PeggleSpecialBase : PeggleBase
{
    [SerializeField]
    private int m_spawn_cool_down = 0;
    [SerializeField]
    private HelpTipManager.HelpItemTypes m_help_item_type = HelpTipManager.HelpItemTypes.NONE;
    [SerializeField]
    private int m_level_unlocked = 2;
    /// <summary>
    /// A relative weight: 10 among unlocked weights totalling 40 gives a 25% pick chance.
    /// </summary>
    [SerializeField]
    private float m_chance_to_spawn = 10f;
    protected PeggleManager.SpecialPeggleTypes m_peggle_type;
    protected PeggleBase m_parent_peggle;


    #region Set Up

    public void init(PeggleManager.SpecialPeggleTypes peggle_type, bool first_appearance)
    {
        m_peggle_type = peggle_type;
        do_init_logic();
        if (first_appearance)
        {
            do_first_init_check();
        }
    }

    public override void init(int peggle_id, PopUpManager.FontColors font_color, GameObjectPool pool)
    {
        m_special_peg = true;
        base.init(peggle_id, font_color, null);
    }

    protected void do_first_init_check()
    {
        if (m_help_item_type != HelpTipManager.HelpItemTypes.NONE)
        {
            // The flag is per help type and is set to 1 only when a tip is actually shown. If tips
            // are disabled, the tip can still appear on a later first appearance.
            int display_check = SaveSystem.GetInt(m_help_item_type.ToString() + "::hlp_disp", 0);
            if (display_check == 0)
            {
                GameUIManagerPaplinko game_manager = GameUIManagerPaplinko.get_instance_paplinko();
                if (game_manager != null && game_manager.helptips_enabled())
                {
                    SaveSystem.SetInt(m_help_item_type.ToString() + "::hlp_disp", 1);
                    game_manager.display_help_message(m_help_item_type, false);
                }
            }
        }
    }

    protected virtual void do_init_logic()
    {
        //override me to do special logic
    }
    #endregion

    /// <summary>
    /// Unlike the base version, there is no destroyed guard: the effect plays on every call, and
    /// the manager acts only while the peg is still in its tracked list.
    /// </summary>
    protected override void turn_off_peggle()
    {
        PeggleManager peggleManager = PeggleManager.get_instance();
        if (m_peg_disappear_effect)
        {
            ParticleSystemManager.play_one_shot_effect_static(m_peg_disappear_effect, transform.localPosition, transform.parent);
        }
        if (peggleManager)
        {
            peggleManager.turn_off_peggle(this);
        }
    }

    #region Accessors

    public HelpTipManager.HelpItemTypes get_help_item_type()
    {
        return m_help_item_type;
    }

    public PeggleManager.SpecialPeggleTypes get_peggle_type()
    {
        return m_peggle_type;
    }

    public float get_chance_to_spawn()
    {
        return m_chance_to_spawn;
    }

    public int get_level_unlocked()
    {
        return m_level_unlocked;
    }

    public int get_spawn_cool_down()
    {
        return m_spawn_cool_down;
    }

    public PeggleBase get_parent()
    {
        return m_parent_peggle;
    }
    #endregion
}
