/*
 * A bonus item that, when it is hit, resets the score, the multiplier or both, as chosen by its
 * configured type. init shows a help tip for each reset kind once per run, then starts a loop that
 * replays the idle animation at a fixed interval. Activation stops that loop and plays the hit
 * animation. It then spawns a slime blob as a child, resets the game values and sends the blob as
 * a popup toward the matching display. Finally it logs the collection using the values read before
 * the reset.
 */
using UnityEngine;
using System.Collections;

public class BonusItemMiss : BonusItem
{
	public enum MissType
	{
		RESET_SCORE,
		RESET_MULTIPLIER,
		RESET_BOTH
	}

	/// <summary>
	/// Selects what activation resets; RESET_BOTH makes both DoesReset properties true.
	/// </summary>
	[SerializeField] MissType m_miss_type = MissType.RESET_SCORE;
	[SerializeField] PackedSprite m_miss_sprite = null;
	[SerializeField] PackedSprite m_slime_prefab = null;
	[SerializeField] float m_idle_animation_interval = 10.0f;

	private bool m_play_idle_animation = true;

	/// <summary>
	/// These are static, so each help check runs at most once per run across all instances, for the
	/// first item of a kind that reaches it.
	/// </summary>
	private static bool s_checked_for_first_score_appearance = false;
	private static bool s_checked_for_first_multiplier_appearance = false;

	public MissType Type
	{
		get
		{
			return m_miss_type;
		}
	}

	public bool DoesResetScore
	{
		get
		{
			return m_miss_type == MissType.RESET_SCORE || m_miss_type == MissType.RESET_BOTH;
		}
	}

	public bool DoesResetMultiplier
	{
		get
		{
			return m_miss_type == MissType.RESET_MULTIPLIER || m_miss_type == MissType.RESET_BOTH;
		}
	}

	public override void init(BonusManagerBase bonus_mgr)
	{
		if (m_miss_sprite == null)
		{
			return;
		}
		
	    //*help text*//
		if (!s_checked_for_first_score_appearance && DoesResetScore)
		{
			do_first_init_check(HelpTipManager.HelpItemTypes.COMBO_BREAKER);
			// The flag is set even when do_first_init_check shows nothing, so this run will not
			// check again.
			s_checked_for_first_score_appearance = true;
		}
		if (!s_checked_for_first_multiplier_appearance && DoesResetMultiplier)
		{
			do_first_init_check(HelpTipManager.HelpItemTypes.MULTIPLIER_BREAKER);
			s_checked_for_first_multiplier_appearance = true;
		}


		StartCoroutine(idle_animation_coroutine());
	}

	protected void do_first_init_check(HelpTipManager.HelpItemTypes help_item_type)
	{
		// The saved key is the tip enum's name plus "::hlp_disp", and 0 means the tip was never
		// shown. The key is set to 1 only when a UI manager exists and tips are enabled, so a run
		// with tips off leaves it at 0 for a later run.
		int help_shown = SaveSystem.GetInt(help_item_type.ToString() + "::hlp_disp", 0);
		if (help_shown == 0)//ok...we haven't seen the tutorial yet...
		{
			GameUIManagerPaplinko ui_man = GameUIManagerPaplinko.get_instance_paplinko();
			if (ui_man != null && ui_man.helptips_enabled()==true)
			{
				SaveSystem.SetInt(help_item_type.ToString() + "::hlp_disp", 1);
				ui_man.display_help_message(help_item_type, false);
			}
		}
	}

	protected override void activate_bonus_logic()
	{
		//play animations
		stop_idle_animation();
		m_miss_sprite.PlayAnim((int)MissAnimationStates.ACTIVE);
		PackedSprite slime_blob = (PackedSprite)Instantiate(m_slime_prefab);
		slime_blob.gameObject.transform.parent = this.gameObject.transform;
		slime_blob.transform.localPosition = Vector3.zero;

		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
		if (game_paplinko != null)
		{
			// Both values are read before any reset so miss_collected gets the old ones; for
			// example, a score of 1200 with multiplier 3 is logged as 1200 and 3.
			float score = game_paplinko.get_current_score();
			float multi = game_paplinko.get_current_score_multiplier();
			if (DoesResetScore)
			{
				game_paplinko.reset_score();
				GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
				if (ui_manager != null)
				{
					ui_manager.make_object_into_popup(slime_blob.gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.SCORE_NO_SHRINK, play_splat_animation, pop_up_complete);
				}
			}
			if (DoesResetMultiplier)
			{
				game_paplinko.reset_multiplier();
				GameUIManagerPaplinko ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
				if (ui_manager != null)
				{
					ui_manager.make_object_into_popup(slime_blob.gameObject, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION, PopUpDescriptions.DestinationLocations.MULTIPLIER_NO_SHRINK, play_splat_animation, pop_up_complete);
				}
			}
			game_paplinko.miss_collected(m_miss_type, score, multi); //log item collection
		}
	}

	/// <summary>
	/// Completion callback of the slime popup; it refreshes only the displays of the values this
	/// item's type resets.
	/// </summary>
	private void pop_up_complete()
	{
		GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko(); //because score has been busted
		if (game_paplinko != null)
		{
			if (DoesResetScore)
			{
				game_paplinko.update_score_display();
			}
			if (DoesResetMultiplier)
			{
				game_paplinko.update_multiplier_display();
			}
		}
	}

	/// <summary>
	/// Clearing the flag ends idle_animation_coroutine at its next wake-up.
	/// </summary>
	public void stop_idle_animation()
	{
		m_play_idle_animation = false;
		m_miss_sprite.StopAnim();
	}

	public void play_miss_failed_animation()
	{
		m_miss_sprite.DoAnim((int)MissAnimationStates.FAIL);
	}

	public void play_miss_destroyed_animation()
	{
		SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_SLIME_MELT);
		m_miss_sprite.DoAnim((int)MissAnimationStates.MELT);
	}

	/// <summary>
	/// Arrival callback of the slime popup: plays the splat animation if the popup has a
	/// PackedSprite.
	/// </summary>
	public bool play_splat_animation(GameObject popup)
	{
		PackedSprite slime_blob = popup.GetComponent<PackedSprite>();
		if (slime_blob != null)
		{
			slime_blob.DoAnim((int) SlimePrefabAnimationStates.SPLAT);
		}
		return false; //iTween, eventually, destroys stuff.  false == don't let iTween destroy
	}

	public IEnumerator idle_animation_coroutine()
	{
		// The flag is checked only between waits, so a stop takes effect after the current
		// interval without replaying idle.
		while (m_play_idle_animation)
		{
			m_miss_sprite.DoAnim((int)MissAnimationStates.IDLE);
			yield return new WaitForSeconds( m_idle_animation_interval );
		}
	}
}
