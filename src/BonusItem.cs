/*
 * Base class for bonuses. activate_bonus checks can_activate_bonus, charges bonus and premium
 * currency from Player when a cost is set, plays the collected sound and then runs the subclass's
 * activate_bonus_logic. Subclasses set m_bonus_active while their effect runs, and with
 * m_unique_active set this blocks a second activation. The remaining virtuals give default
 * trade-in values and empty save and load hooks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusItem : MonoBehaviour 
{
    public enum ButtonStates
    {
        Normal,
        Over,
        Active,
        Disabled
    }

	[SerializeField]
	protected BonusManagerBase.BonusTypes m_bonus_type;

    [SerializeField]
    private string m_name;

    [SerializeField]
    private string m_bonus_description;

    [SerializeField]
    protected string[] m_custom_description;

    [SerializeField]
    private int m_cost = 0;

    [SerializeField]
    private int m_premium_cost = 0;

    [SerializeField]
    private int m_level_unlocked = 0;

	/// <summary>
	/// When true, the bonus cannot be activated again while m_bonus_active is set.
	/// </summary>
	[SerializeField]
	private bool m_unique_active = false;

    [SerializeField]
    private SoundItemPaplinko.SoundEnum m_collected_sound = SoundItemPaplinko.SoundEnum.SOUND_NONE;

    private int m_associated_collection_id;

	protected BonusManagerBase m_bonus_manager = null;
    protected bool m_bonus_active = false;

	public virtual void init(BonusManagerBase bonus_mgr)
	{
		m_bonus_manager = bonus_mgr;
	}

    public virtual string get_trade_in_text(int trade_in_tier)
    {
        return null;
    }

    public virtual SpriteBase get_trade_in_icon_prefab(int trade_in_tier)
    {
        return GetComponent<SpriteBase>();
    }

    /// <summary>
    /// Blocks activation only when the bonus is unique and currently active.
    /// </summary>
    public virtual bool can_activate_bonus()
    {
        //gotta be able to run this multiple times in a row on non-item bonuses
        return( m_unique_active == false || m_bonus_active == false );
    }

	public bool activate_bonus()
    {
        return activate_bonus( true );
    }

    /// <summary>
    /// Any failure returns false before the sound and the logic run. Passing false for
    /// spend_currency activates the bonus without charging. Free bonuses skip the currency check
    /// entirely.
    /// </summary>
    public bool activate_bonus( bool spend_currency )
    {
        if ( can_activate_bonus() == false )
        {
            return false;
        }

		if( m_cost > 0 || m_premium_cost > 0 )
		{
        	if( spend_currency && try_spend_currency() == false )
        	{
        	    return false;
        	}
		}
        

        if ( m_collected_sound != SoundItemPaplinko.SoundEnum.SOUND_NONE 
            && SoundManagerPaplinko.get_instance() )
        {
            SoundManagerPaplinko.play_sound_static(m_collected_sound);
        }

        activate_bonus_logic();

        return true;
    }

    protected virtual void activate_bonus_logic()
    {

    }

    /// <summary>
    /// The default waits frame by frame until m_bonus_active is cleared, for example by
    /// deactivate_bonus.
    /// </summary>
    protected virtual IEnumerator active_bonus_coroutine()
    {
        while (m_bonus_active)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    public void deactivate_bonus()
    {
        if( m_bonus_active )
        {
            m_bonus_active = false;
        }
    }

    public virtual int get_num_trade_in_tiers()
    {
        return 1;
    }

    public virtual string get_trade_in_value_string(int trade_in_level)
    {
        return string.Empty;
    }

    /// <summary>
    /// The base version activates like the parameterless overload, charging currency.
    /// </summary>
    public virtual bool activate_bonus(int trade_in_level)
    {
        return activate_bonus();
    }

    /// <summary>
    /// Both balances are checked before either is deducted, so a failed check charges nothing. For
    /// example, cost 5 against a bonus balance of 3 plays the no-currency sound and returns false.
    /// </summary>
    private bool try_spend_currency()
    {
        Player player = Player.get_instance();

        if (player == null)
        {
            return false;
        }

        if (m_cost > player.get_current_bonus_currency() || m_premium_cost > player.get_current_premium_currency())
        {
            if (SoundManagerPaplinko.get_instance())
            {
                SoundManagerPaplinko.get_instance().play_sound(SoundItemPaplinko.SoundEnum.SOUND_NO_CURRENCY);
            }

            return false;
        }
        else if ( m_cost <= player.get_current_bonus_currency() && m_premium_cost <= player.get_current_premium_currency() )
        {
            player.change_current_bonus_currency(-m_cost, false, true, true);
            player.change_current_premium_currency(-m_premium_cost, true);

            return true;
        }

        return false;
    }

    public string get_name()
    {
        return m_name;
    }

    public string get_bonus_description()
    {
        return m_bonus_description;
    }

    public string[] get_custom_description()
    {
        return m_custom_description;
    }

    /// <summary>
    /// Returns an empty string when the tier fails the range check.
    /// </summary>
    public virtual string get_custom_description(int tier)
    {
        if( MathHelper.within( tier, 0, m_custom_description.Length ) )
        {
            return m_custom_description[tier];
        }

        return string.Empty;
    }

	public BonusManagerBase.BonusTypes get_bonus_type()
	{
		return m_bonus_type;
	}

    public int get_associated_collection_id()
    {
        return m_associated_collection_id;
    }

    public int get_bonus_cost()
    {
        return m_cost;
    }

    public int get_premium_bonus_cost()
    {
        return m_premium_cost;
    }

    public int get_level_unlocked()
    {
        return m_level_unlocked;
    }

    public virtual void save_instance_data(int scene)
    {

    }

    public virtual void load_instance_data(int scene)
    {
        
    }
}
