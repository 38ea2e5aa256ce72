/*
 * Drives the XP bar, level number, XP text and bonus icon for leveling up. The owner calls init
 * first, passes XP gains to update_xp_progress and calls update every frame. update_xp_progress
 * only banks XP and counts the levels crossed. The per-frame lerp then moves the bar toward that
 * bank and, once for each pending level, fills it and runs start_level_up. While a level-up is
 * shown, m_leveled_up pauses the lerp until change_sprites swaps in the next level's bonus icon
 * and empties the bar.
 */
using UnityEngine;
using System;
using System.Collections;
using CoreTech;

public class LevelUpHUD : MonoBehaviour
{
	[SerializeField] private UIProgressBar m_progress_bar;
	[SerializeField] private TextMesh m_level_text_mesh;
	[SerializeField] private TextMesh m_xp_text_mesh;
	[SerializeField] private GameObject m_bonus_icon;
	[SerializeField] private TextMesh m_bonus_amount_text;
	[SerializeField] private float m_progress_update_speed = 5.0f;
	[SerializeField] private float m_bonus_change_time = 1.5f;

	private GameObject m_current_bonus_sprite = null;
	/// <summary>
	/// Bar fraction gained per second, equal to 1 / m_progress_update_speed; the default of 5 gives
	/// 0.2, so a full bar takes five seconds.
	/// </summary>
	private float m_lerp_step_value;
	/// <summary>
	/// The same rate in XP: the init level's xp_to_next times m_lerp_step_value, so 100 XP at 0.2
	/// gives 20 XP per second. Only init sets it.
	/// </summary>
	private float m_current_xp_per_second;
	private int m_levels_gained;
	private float m_current_xp_progress;
	private bool m_leveled_up;
	private PackedSprite m_next_sprite;

	//An action that will be called whenever the player levels up
	public Action<int>  m_level_up_delegate = null;

	public void init(float xp_value, int player_level, LevelManager level_manager)
	{
		if(level_manager && level_manager.get_xp_to_next(player_level) != 0)
		{
			m_progress_bar.Value = xp_value / level_manager.get_xp_to_next(player_level);
			m_current_xp_progress = xp_value;
		}

		m_lerp_step_value = 1.0f / m_progress_update_speed;
		if(level_manager)
		{
			m_current_xp_per_second = level_manager.get_xp_to_next(player_level) * m_lerp_step_value;
		}

		if (m_level_text_mesh)
		{
			m_level_text_mesh.text = string.Empty + player_level;
		}
		if (m_xp_text_mesh)
		{
			m_xp_text_mesh.text = m_current_xp_progress + "/" + level_manager.get_xp_to_next(player_level);
		}

		if (level_manager && m_bonus_amount_text)
		{
			set_up_sprite(level_manager.get_bonus_icon(player_level));
			if(level_manager.get_bonus_amount(player_level) > 0)
			{
				m_bonus_amount_text.text = string.Empty + level_manager.get_bonus_amount(player_level);
			}
			else
			{
				m_bonus_amount_text.text = string.Empty;
			}
		}
	}

	public void register_level_up_delegate(Action<int> level_up_delegate)
	{
		m_level_up_delegate += level_up_delegate;
	}

	public void unregister_level_up_delegate(Action<int> level_up_delegate)
	{
		m_level_up_delegate -= level_up_delegate;
	}

	private IEnumerator change_sprites(float wait_time, int next_bonus_amount)
	{
		yield return new WaitForSeconds(wait_time);
		set_up_sprite(m_next_sprite);
		m_progress_bar.Value = 0.0f;
		if(next_bonus_amount > 0)
		{
			m_bonus_amount_text.text = string.Empty + next_bonus_amount;
		}
		m_leveled_up = false;

		yield break;
	}

	public void update_xp_progress(float xp_gained, LevelManager level_mgr, int current_level)
	{
		// Overflow carries into later levels: with xp_to_next 100 at level 3, progress 80 and a
		// gain of 50, one level is banked and 30 is left toward level 4. current_level is a local
		// copy.
		m_current_xp_progress += xp_gained;
		while(m_current_xp_progress >= level_mgr.get_xp_to_next(current_level))
		{
			m_levels_gained++;
			m_current_xp_progress -= level_mgr.get_xp_to_next(current_level);
			++current_level;
		}
	}

	private void start_level_up(LevelManager level_mgr)
	{
		m_leveled_up = true;
		//start the level up animations
		int new_level = int.Parse(m_level_text_mesh.text) + 1;
		m_level_text_mesh.text = string.Empty + new_level;
		--m_levels_gained;

		m_level_up_delegate(new_level);

		m_next_sprite = level_mgr.get_bonus_icon(new_level);
		// With no bonus icon for the new level there is nothing to swap, so the pause ends at once
		// and the bar restarts empty.
		if(!m_next_sprite) { m_leveled_up = false; m_progress_bar.Value = 0.0f; return; }

		//Get the bonus to go to the correct location
		GameUIManager ui_mgr = GameUIManager.get_instance();
		// The destination is looked up for the level just completed, new_level - 1, whose icon is
		// the one on screen.
		if(ui_mgr && level_mgr.get_bonus_destination(new_level - 1) != PopUpDescriptions.DestinationLocations.NONE)
		{//make it pop off the screen
			m_bonus_amount_text.text = string.Empty;
			ui_mgr.make_object_into_popup(m_current_bonus_sprite, PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
											level_mgr.get_bonus_destination(new_level - 1), null, pop_up_complete);
		}
		else
		{
			Destroy(m_current_bonus_sprite);
		}

		StartCoroutine(change_sprites(m_bonus_change_time, level_mgr.get_bonus_amount(new_level)));
	}

	private void lerp_progress_bar(LevelManager lvl_mgr, int current_level)
	{
		if(m_levels_gained > 0)
		{
			// Pending level-ups fill the bar at the fixed rate whatever the XP. Mathf.Min clamps
			// to exactly 1.0, which keeps the equality test reliable.
			m_progress_bar.Value = Mathf.Min(Time.deltaTime * m_lerp_step_value + m_progress_bar.Value, 1.0f);
			if(m_progress_bar.Value == 1.0f)
			{//level up!
				start_level_up(lvl_mgr);

				if(m_xp_text_mesh)
				{
					// start_level_up has already decremented m_levels_gained, so the extra - 1
					// keeps the text on the level just filled, shown as full.
					m_xp_text_mesh.text = Mathf.RoundToInt(m_progress_bar.Value * lvl_mgr.get_xp_to_next(current_level - m_levels_gained - 1))
											+ "/" + lvl_mgr.get_xp_to_next(current_level - m_levels_gained - 1);
				}
				return;
			}
		}
		else if(m_progress_bar.Value * lvl_mgr.get_xp_to_next(current_level) < m_current_xp_progress)
		{//lerp to the next value specified
			// The bar steps at the fixed rate while one more step would still fall short of the
			// banked XP, then snaps to the exact fraction, so it never overshoots.
			float cur_fill = m_progress_bar.Value * lvl_mgr.get_xp_to_next(current_level);
			if(cur_fill + Time.deltaTime * m_current_xp_per_second < m_current_xp_progress)
			{
				m_progress_bar.Value = Mathf.Min(Time.deltaTime * m_lerp_step_value + m_progress_bar.Value, 1.0f);
			}
			else
			{
				m_progress_bar.Value = Mathf.Min(m_current_xp_progress / lvl_mgr.get_xp_to_next(current_level), 1.0f);
			}

		}

		if(m_xp_text_mesh)
		{
			// Subtracting the pending level-ups picks the level whose bar is on screen: with
			// current_level 6 and two pending, the text uses level 4's requirement.
			m_xp_text_mesh.text = Mathf.RoundToInt(m_progress_bar.Value * lvl_mgr.get_xp_to_next(current_level - m_levels_gained))
									+ "/" + lvl_mgr.get_xp_to_next(current_level - m_levels_gained);
		}
	}

	private void pop_up_complete()
	{
		Player player = Player.get_instance();
		if(player != null)
		{
			player.update_all_display_values();
		}
	}

	public void update(LevelManager lvl_mgr, int current_level)
	{
		//if the player is not leveling up, lerp the progress bar to the correct value
		if(!m_leveled_up)
		{
			lerp_progress_bar(lvl_mgr, current_level);
		}
	}

	private void set_up_sprite(PackedSprite sprite)
	{
		if(sprite)
		{
			// A fresh copy goes under m_bonus_icon with its local transform reset, so it sits at
			// the holder's origin. A null sprite leaves m_current_bonus_sprite unchanged.
			m_current_bonus_sprite = GameObject.Instantiate(sprite.gameObject) as GameObject;
			m_current_bonus_sprite.transform.parent = m_bonus_icon.transform;
			m_current_bonus_sprite.transform.localPosition = Vector3.zero;
			m_current_bonus_sprite.transform.localRotation = Quaternion.identity;
			m_current_bonus_sprite.transform.localScale = Vector3.one;
			m_current_bonus_sprite.GetComponent<Renderer>().enabled = true;
		}
	}
}
