using UnityEngine;


// maintains ownership of the puzzle UI opening and closing and puzzle swiping
public class PuzzleUIManager : MonoBehaviour 
{
	[SerializeField] string m_finished_text_mesh_prefix	= "Finished x";
	[SerializeField] UIButton m_selected_button; // when tapped sets the display to the current selection
	[SerializeField] PackedSprite m_current_puzzle_sprite;
	[SerializeField] PackedSprite m_locked_puzzle_sprite;
	[SerializeField] UIProgressBar m_progress_bar;
	[SerializeField] UIButton m_view_button; // when tapped it shows the puzzle as it currently is, without the lock instead of the "finished" banner
	[SerializeField] TextMesh m_finished_text_mesh;
	[SerializeField] TextMesh m_puzzle_title_mesh;
	[SerializeField] UIButton m_background_button;
	[SerializeField] AudioSource m_sound_on_swipe;
	[SerializeField] PackedSprite m_completed_background;
	[SerializeField] GameObject m_reward_parent;
	[SerializeField] GameObject m_puzzle_scene_parent;
	[SerializeField] TextMesh m_puzzle_scene_text_mesh;
	[SerializeField] GameObject m_puzzle_scene_lock;
	[SerializeField] UIButton m_reset_puzzle_button;
	[SerializeField] HelpPopUp m_puzzle_help_pop_up;
	[SerializeField] bool m_displaying_pop_ups;
	[SerializeField] PuzzleResetPopup m_puzzle_reset_popup;
	[SerializeField] PuzzleResetPopup m_puzzle_complete_popup;
	[SerializeField] PuzzleRewardPopup m_puzzle_reward_popup;
	[SerializeField] PuzzleMenuScreen m_puzzle_menu_screen;
	[SerializeField] AudioSource m_popup_button_sound;
	[SerializeField] AudioSource m_menu_button_sound;
	[SerializeField] AudioSource m_menu_button_locked_sound;
	[SerializeField] float m_change_puzzle_drag_delta		= 1.5f; // minimum amount of distance to drag before it changes the puzzle
	[SerializeField] float m_change_to_current_puzzle_delay = 3.0f;	// if no action was taken by this point to see the puzzle for too long then set back to the current puzzle being worked on	
	private PuzzleManager m_puzzle_manager;
	private HelpTipManager m_help_tip_manager;
	private ShopScreen m_shop_screen;
	private PackedSprite m_current_reward_sprite;
	private PackedSprite m_current_scene_sprite;
	private TextMesh m_progress_bar_text_mesh;
	private bool m_should_change_to_current				= true;
	private bool m_selected_button_enabled					= true;
	private bool m_view_button_enabled						= false;
	private Vector3 m_start_position						= Vector3.zero;

	#region Public
	public ShopScreen shop_screen { set { m_shop_screen = value; } get { return m_shop_screen; } }

	
	/// <summary>
	/// Wires button delegates and popups, then registers for display-puzzle changes and draws once
	/// so the screen is correct before the first change event. m_puzzle_manager must be non-null;
	/// help tip manager and shop screen are only replaced when non-null, so passing null keeps any
	/// value already set.
	/// </summary>
	public void init(GameUIManager game_ui_manager, PuzzleManager puzzle_manager, HelpTipManager help_tip_manager, ShopScreen shop_screen)
	{
		m_puzzle_manager = puzzle_manager;
		if(help_tip_manager) m_help_tip_manager = help_tip_manager;
		if(shop_screen) m_shop_screen = shop_screen;
		if(m_selected_button) m_selected_button.SetInputDelegate(selected_button_delegate);
		if(m_view_button) m_view_button.SetInputDelegate(view_button_delegate);
		if(m_background_button) m_background_button.AddInputDelegate(background_button_delegate);
		if(m_puzzle_title_mesh) m_puzzle_title_mesh.text = string.Empty;
		if(m_progress_bar)      m_progress_bar_text_mesh = m_progress_bar.GetComponentInChildren<TextMesh>();
		if(m_puzzle_reset_popup != null)		m_puzzle_reset_popup.init(m_puzzle_menu_screen, this); 
		if(m_puzzle_complete_popup != null)		m_puzzle_complete_popup.init(m_puzzle_menu_screen, this);
		if(m_puzzle_reward_popup != null)		m_puzzle_reward_popup.init(this);

		// Registration comes after the popups are initialised because display_puzzle_changed may
		// run as soon as the manager raises the event.
		m_puzzle_manager.register_delegate_display_puzzle_changed(display_puzzle_changed);

		display_puzzle_changed();
	}


	// open when tapped on the "All Puzzles" button at the right of the screen
	public void open_puzzle_menu()
	{
		if(m_puzzle_manager.has_puzzle_piece_been_redeemed())
		{
			if(m_menu_button_sound != null)
			{
				m_menu_button_sound.Play();
			}

			var ui_manager = GameUIManager.get_instance();
			if(ui_manager)
			{
				ui_manager.BringIn("PuzzleMenuPanel");
			}
		}
		else
		{
			if(m_menu_button_locked_sound != null)
			{
				m_menu_button_locked_sound.Play();
			}
		}
		// Runs whether or not the menu opened, so a locked tap still resets the display puzzle
		// state.
		m_puzzle_manager.reset_display_puzzle_variables(); // not sure how necessary this is, since it's an enumeration list thing
	}


	public void open_puzzle()
	{
		if(m_puzzle_manager.has_puzzle_piece_been_redeemed())
		{
			var ui_manager = GameUIManager.get_instance();
			if(ui_manager)
			{
				ui_manager.BringIn("PuzzlePanel");
				// Deactivated here and re-enabled by update() only when the display puzzle is
				// neither the current nor locked, so the button never offers a jump to the puzzle
				// already shown.
				if(m_selected_button) m_selected_button.gameObject.SetActive(false); // don't allow you to select the puzzle that's currently selected
				display_puzzle_changed();
			}
			check_and_display_puzzle_help_tip();
		}
	}


	public void check_and_display_puzzle_help_tip()
	{
		if(m_help_tip_manager && m_help_tip_manager.helptips_enabled())
		{
			// only show this when going to the puzzle help screen the FIRST time.. 
			if(m_puzzle_help_pop_up && m_puzzle_manager.get_times_gone_to_help_screen() == 0)
			{
				HelpPopUp hpu = Instantiate(m_puzzle_help_pop_up) as HelpPopUp;
				hpu.init();
			}
			// Incremented on every visit while help tips are enabled, not only when the popup is
			// shown; with tips disabled the count stays put and the popup can still appear later.
			m_puzzle_manager.increment_times_gone_to_help_screen(); // it probably shouldn't matter that I increment this after displaying check above, but just in case..
		}
	}



	private void close_puzzle_menu()
	{
		close_open_pop_ups();
		
		// A completed puzzle shows the completion popup instead of returning to the main panel,
		// and the screen stays put until that popup is dealt with.
		if(!check_selected_puzzle_complete())
		{
			var ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if(ui_manager != null)
			{
				ui_manager.BringIn("MainPanel");
			}
		}
	}
	
	
	// when closing the puzzle menu, view puzzle part of screen (close button)
	private void close_puzzle()
	{
		close_open_pop_ups();

		m_puzzle_manager.reset_display_puzzle_variables();
		
		if(!check_selected_puzzle_complete())
		{
			var ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
			if(ui_manager != null)
			{
				ui_manager.BringIn("MainPanel");
			}
		}
	}


	// called via coroutine if sitting in the menu to look at a completed puzzle too long
	public bool check_selected_puzzle_complete()
	{
		// A ratio of 1.0 or more counts as complete; returns true even when another popup blocked
		// showing the completion popup.
		if(m_puzzle_manager.get_completion_ratio() >= 1.0f)
		{
			if(!is_pop_up_open() && m_puzzle_complete_popup != null)
			{
				Puzzle pz = m_puzzle_manager.get_current_puzzle();
				// The scene icon must be set before show_popup so the popup's prefab uses it when
				// it starts.
				m_puzzle_complete_popup.set_scene_icon(pz.get_scene_icon(), pz.get_scene_number_text()); // set the icon before the prefab instantiates! (prefab apparently runs it's start before the function calls above it run)
				m_puzzle_complete_popup.show_popup();
			}
			return true;
		}
		return false;
	}


	public void show_puzzle_reset_popup()
	{
		if(!is_pop_up_open())
		{
			// Assumes the reset popup is assigned; unlike is_pop_up_open, this does not check it
			// for null.
			m_puzzle_reset_popup.set_reward_icon(m_puzzle_manager.get_display_puzzle_reward_icon());
			m_puzzle_reset_popup.show_popup();
		}
	}


	public void show_puzzle_reward_popup()
	{
		if(!is_pop_up_open())
		{
			// Only first-time completions get the reward popup, so any count above zero exits
			// silently.
			if(m_puzzle_manager.get_times_display_puzzle_completed() > 0)
			{
				return; // don't show if they've already completed this puzzle before
			}

			if(get_unlock_type_for_reward() == UnlockedShopItem.UnlockTypes.UNLOCK_BACKGROUND)
			{
				m_puzzle_reward_popup.set_description_text("Backboard Reward");
			}
			else if(get_unlock_type_for_reward() == UnlockedShopItem.UnlockTypes.UNLOCK_CONSUMABLE)
			{
				m_puzzle_reward_popup.set_description_text("Ball Character\nReward");
			}
			else
			{
				m_puzzle_reward_popup.set_description_text("Prizeline Reward");
			}
			
			m_popup_button_sound.Play();
			
			m_puzzle_reward_popup.set_reward_icon(m_puzzle_manager.get_display_puzzle_reward_icon(), m_puzzle_manager.get_display_puzzle());
			m_puzzle_reward_popup.set_progress(m_puzzle_manager.get_completion_ratio());
			m_puzzle_reward_popup.show_popup();
		}
	}


	public UnlockedShopItem.UnlockTypes get_unlock_type_for_reward()
	{
		if(m_shop_screen)
		{
			// The shop owns the mapping from puzzle id to unlock type; with no shop every reward
			// reads as UNLOCK_NONE and falls to the prizeline text.
			return m_shop_screen.get_unlock_type(m_puzzle_manager.get_display_puzzle_id());
		}
		return UnlockedShopItem.UnlockTypes.UNLOCK_NONE;
	}


	public void set_display_pop_up_screen(bool pop_up_showing)
	{
		m_displaying_pop_ups = pop_up_showing;
	}
	#endregion Public



	#region Private
	private bool is_pop_up_open()
	{
		if(m_puzzle_reset_popup   && m_puzzle_reset_popup.is_screen_active()) 	return true;
		if(m_puzzle_complete_popup && m_puzzle_complete_popup.is_screen_active())	return true;
		if(m_puzzle_reward_popup  && m_puzzle_reward_popup.is_screen_active()) 	return true;
		return false;
	}


	/// <summary>
	/// Only acts when the popup flag is set, and closes at most one popup, checked in the order
	/// reset, complete, reward. Returns true whenever the flag was set, even if none was active.
	/// </summary>
	public bool close_open_pop_ups()
	{
		bool result = false;
		if(m_displaying_pop_ups)
		{
			if(m_puzzle_reset_popup.gameObject.activeInHierarchy)
			{
				m_puzzle_reset_popup.dismiss_popup();
			}
			else if(m_puzzle_complete_popup.gameObject.activeInHierarchy)
			{
				// The complete popup is not dismissed directly; it restores the last incomplete
				// puzzle as the current one.
				m_puzzle_complete_popup.set_previous_selected_puzzle(); // closing it because the current puzzle is complete should set the the last puzzle that wasn't complete, as the current puzzle
			}
			else if(m_puzzle_reward_popup.gameObject.activeInHierarchy)
			{
				m_puzzle_reward_popup.dismiss_popup();
			}
			result = true;
		}
		return result;
	}


	public void display_puzzle_changed()
	{
		// Rebuilds the reward icon from its prefab on each change, destroying the previous
		// instance first so only one copy stays under m_reward_parent.
		if(m_reward_parent != null && m_puzzle_manager.get_display_puzzle_reward_icon() != null)
		{
			if(m_current_reward_sprite != null)
			{
				Destroy(m_current_reward_sprite.gameObject);
			}

			m_current_reward_sprite = Instantiate(m_puzzle_manager.get_display_puzzle_reward_icon()) as PackedSprite;
			if(m_current_reward_sprite != null)
			{
				m_current_reward_sprite.transform.parent = m_reward_parent.transform;
				m_current_reward_sprite.transform.localPosition = new Vector3(0f, 0f, -1f);

				// Puzzles never completed show the reward at 0.8 scale; completed ones show it at
				// 0.9 with a trade-in value label.
				if(m_puzzle_manager.get_display_puzzle().get_times_completed_puzzle() <= 0)
				{
					m_current_reward_sprite.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				}
				else
				{
					m_current_reward_sprite.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
					// display the trade-in value
					BonusItem item = m_puzzle_manager.get_display_puzzle().get_completion_bonus();
					// Trade-in level 3 shows index 2, the value just traded; level 0 would give
					// -1, so it is clamped to 0.
					int index = m_puzzle_manager.get_display_puzzle().current_trade_in_level()-1; // use the last item instead of the current reward, since we want the user to know what they were trading in
					if(index < 0)
					{
						index = 0; // default to level 1 if none has been traded in yet..
					}
					foreach(Transform child_transform in m_current_reward_sprite.transform)
					{
						TextMesh display_text_mesh = child_transform.gameObject.GetComponent<TextMesh>();
						if(display_text_mesh && item.get_trade_in_value_string(index) != string.Empty)
						{
							display_text_mesh.text = item.get_trade_in_value_string(index);
						}
					}
					// Re-enables renderers on the whole icon so its child labels show after the
					// text is set.
					UnityHelper.set_renderer_recursively(m_current_reward_sprite.transform, true); // for some reason the children become disabled above
				}
			}
		}

		if(m_puzzle_scene_parent != null && m_puzzle_scene_text_mesh != null)
		{
			// The scene icon is shown only for a different, unfinished puzzle; otherwise the icon,
			// text and lock are cleared.
			if(m_puzzle_manager.is_current_puzzle_selected() == false
			&& m_puzzle_manager.get_completion_ratio() < 1f) // this if statement is only for the current puzzle on the "Selected:" puzzle button
			{
				if(m_puzzle_manager.get_display_puzzle_scene_icon() != null)
				{
					if(m_current_scene_sprite != null)
					{
						Destroy(m_current_scene_sprite.gameObject);
					}

					m_current_scene_sprite = Instantiate(m_puzzle_manager.get_display_puzzle_scene_icon()) as PackedSprite;
					if(m_current_scene_sprite != null)
					{
						m_current_scene_sprite.transform.parent = m_puzzle_scene_parent.transform;
						m_current_scene_sprite.transform.localPosition = Vector3.zero;
					}
					m_puzzle_scene_text_mesh.gameObject.SetActive(true);
					m_puzzle_scene_text_mesh.text = m_puzzle_manager.get_display_puzzle_scene_number_text();
					m_puzzle_scene_lock.GetComponent<Renderer>().enabled = m_puzzle_manager.is_current_puzzle_locked();
				}
			}
			else // this else is for displaying texts in the background of the "view" button ontop of the current puzzle this particular puzzle
			{
				if(m_current_scene_sprite != null)
				{
					Destroy(m_current_scene_sprite.gameObject);
				}
				if(m_puzzle_scene_text_mesh != null)
				{
					m_puzzle_scene_text_mesh.text = string.Empty;
				}
				if(m_puzzle_scene_lock != null)
				{
					m_puzzle_scene_lock.GetComponent<Renderer>().enabled = false;
				}
			}
		}

		// reset button / hide
		if(m_reset_puzzle_button != null)
		{
			// The reset button is visible and usable only at full completion; RevertToStatic drops
			// any pressed state either way.
			if(m_puzzle_manager.get_completion_ratio() >= 1f)
			{
				UnityHelper.set_renderer_recursively(m_reset_puzzle_button.transform, true);
				m_reset_puzzle_button.Hide(false);
				m_reset_puzzle_button.RevertToStatic();
			}
			else
			{
				UnityHelper.set_renderer_recursively(m_reset_puzzle_button.transform, false);
				m_reset_puzzle_button.Hide(true);
				m_reset_puzzle_button.RevertToStatic();
			}
		}
	}


	public void hide_reset_and_reward()
	{
		if(m_reset_puzzle_button != null)
		{
			UnityHelper.set_renderer_recursively(m_reset_puzzle_button.transform, false);
			m_reset_puzzle_button.Hide(true);
			m_reset_puzzle_button.RevertToStatic();
		}

		if(m_current_reward_sprite != null)
		{
			UnityHelper.set_renderer_recursively(m_current_reward_sprite.transform, false);
		}
	}



	// called by game UI when a fair amount of time has elapsed
	// will call change_to_current_puzzle_coroutine()
	public void start_change_to_current_puzzle_coroutine()
	{
		m_should_change_to_current = true;
		StartCoroutine(change_to_current_puzzle_coroutine());
	}

	
	// wait for a set amount of time before attempting to change back (as long as no action has been taken)
	public System.Collections.IEnumerator change_to_current_puzzle_coroutine()
	{
		yield return new WaitForSeconds(m_change_to_current_puzzle_delay);
		
		if(m_puzzle_manager != null && m_should_change_to_current)
		{
			m_puzzle_manager.goto_current_puzzle();
		}
	}



	public void update()
	{		
		// Checks activeInHierarchy because activeSelf may still read true while two screens swap.
		if(m_puzzle_manager && gameObject.activeInHierarchy) // hierarchy because the activeSelf might not be false yet (has to do with two different screens opening at once (open this one and close another))
		{
			// now checking to see if title is active because there's no reason to change the text if it's not displaying anything
			if(m_puzzle_title_mesh && m_puzzle_title_mesh.gameObject.activeInHierarchy)
			{
				m_puzzle_title_mesh.text = m_puzzle_manager.get_display_puzzle_name();
			}

			// Each renderer is compared with the wanted state first, so the recursive toggle only
			// runs on a change, not every frame.
			if(m_current_puzzle_sprite && m_current_puzzle_sprite.gameObject.activeInHierarchy && m_current_puzzle_sprite.GetComponent<Renderer>().enabled != m_puzzle_manager.is_current_puzzle_selected())
			{
				// show current selected puzzle button when the display puzzle is NOT the current puzzle
				UnityHelper.set_renderer_recursively(m_current_puzzle_sprite.transform, m_puzzle_manager.is_current_puzzle_selected());
			}

			if(m_locked_puzzle_sprite && m_locked_puzzle_sprite.GetComponent<Renderer>().enabled != m_puzzle_manager.is_current_puzzle_locked())
			{
				// show the grey background when a puzzle is locked
				UnityHelper.set_renderer_recursively(m_locked_puzzle_sprite.transform, m_puzzle_manager.is_current_puzzle_locked());
			}

			if(m_selected_button)
			{
				if(m_selected_button_enabled != (!m_puzzle_manager.is_current_puzzle_selected() && !m_puzzle_manager.is_current_puzzle_locked()))
				{
					m_selected_button_enabled = !m_puzzle_manager.is_current_puzzle_selected() && !m_puzzle_manager.is_current_puzzle_locked();
					// Uses active state rather than hiding, because the shop hides this screen
					// without deactivating it and update must be checked against that.
					m_selected_button.gameObject.SetActive(m_selected_button_enabled); // want to use gameobject active, because opening the shop (hides - not deactivates) and must be checked against calling 'update' in that state
				}
			}

			if(m_view_button && m_view_button.gameObject.activeInHierarchy && m_view_button.GetComponent<Renderer>().enabled != m_puzzle_manager.has_display_puzzle_been_completed())
			{
				m_view_button_enabled = m_puzzle_manager.has_display_puzzle_been_completed();
				UnityHelper.set_renderer_recursively(m_view_button.transform, m_puzzle_manager.has_display_puzzle_been_completed()); // only show view button when the display puzzle is complete
			}

			// always display the times completed (should be 0 when not complete)
			if(m_finished_text_mesh && m_finished_text_mesh.gameObject.activeInHierarchy)
			{
				if(m_completed_background != null)
				{
					if(m_puzzle_manager.has_display_puzzle_been_completed())
					{
						m_completed_background.PlayAnim(0); // the ONE and only anim on this packed sprite is the completed anim
					}
					else
					{
						m_completed_background.RevertToStatic();
					}
				}
				m_finished_text_mesh.text = m_finished_text_mesh_prefix + " " + m_puzzle_manager.get_times_display_puzzle_completed();
			}

			// progress bar
			if(m_progress_bar && m_progress_bar.gameObject.activeInHierarchy)
			{
				m_progress_bar.Value = m_puzzle_manager.get_completion_ratio();
			}

			// progress bar percent
			if(m_progress_bar_text_mesh && m_progress_bar_text_mesh.gameObject.activeInHierarchy)
			{
				// Floors, so 0.999 shows 99% and never rounds up to 100% early; "00" pads, so 0.05
				// shows 05%.
				m_progress_bar_text_mesh.text = Mathf.FloorToInt(m_puzzle_manager.get_completion_ratio() * 100).ToString("00") + "%";
			}
		}
	}


	// "Selected: " title in the top of the screen (takes you to current puzzle)
	private void selected_button_delegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE && m_puzzle_manager)
		{
			// Also fires when the current puzzle is shown, so the tap always lands on the current
			// puzzle.
			if(m_selected_button_enabled || m_puzzle_manager.is_current_puzzle_selected())
			{
				m_puzzle_manager.switch_puzzles(); // note: always show the current puzzle
			}
		}
	}


	// use to toggle the view of the display puzzle.. no matter what, these should be enabled at this point
	private void view_button_delegate(ref POINTER_INFO ptr)
	{
		// Toggles between viewing the finished puzzle and the normal display, hiding the scene
		// icon and text while viewing.
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE && m_view_button_enabled && m_puzzle_manager && m_puzzle_manager.has_display_puzzle_been_completed())
		{
			if(m_puzzle_manager.is_viewing_display_puzzle())
			{
				m_puzzle_manager.reset_view_display_puzzle();
				if(m_current_scene_sprite != null)
				{
					m_current_scene_sprite.gameObject.SetActive(true);
				}
				m_puzzle_scene_text_mesh.gameObject.SetActive(true);
				return;
			}

			m_puzzle_manager.view_current_display_puzzle();
			if(m_current_scene_sprite != null)
			{
				m_current_scene_sprite.gameObject.SetActive(false);
			}
			m_puzzle_scene_text_mesh.gameObject.SetActive(false);
		}
	}


	// allows swiping between the puzzles
	private void background_button_delegate(ref POINTER_INFO ptr)
	{
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			m_start_position = ptr.hitInfo.point;
		}
		else if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)
		{
			// Uses hit-point x in world units; a drag of more than m_change_puzzle_drag_delta (1.5
			// by default) in either direction counts as a swipe. Swiping left (start x greater)
			// goes to the next puzzle.
			float mouse_delta = m_start_position.x - ptr.hitInfo.point.x;
			if(Mathf.Abs(mouse_delta) > m_change_puzzle_drag_delta)
			{
				if(m_sound_on_swipe != null)
				{
					m_sound_on_swipe.PlayOneShot(m_sound_on_swipe.clip);
				}
	
				if(Mathf.Sign(mouse_delta) > 0)
				{
					next_display_puzzle();
				}
				else
				{
					previous_display_puzzle();
				}
			}
		}
	}



	private void next_display_puzzle()
	{
		// Any swipe cancels a pending return to the current puzzle; the flag is only set true
		// again when a new coroutine starts.
		m_should_change_to_current = false;

		close_open_pop_ups();
		m_puzzle_manager.goto_next_display_puzzle_in_story();
	}

	private void previous_display_puzzle()
	{
		m_should_change_to_current = false;

		close_open_pop_ups();
		m_puzzle_manager.goto_last_display_puzzle_in_story();
	}
	#endregion Private
}
