/*
 * Shows one help tip after a star cue. activate_logic hands a star event to the StarManager and
 * then waits for the star button to be tapped or for the star to reach this tip's destination.
 * activate then shows the tip, may pause the game and may start a timeout. A tap on the dismiss
 * button or the timeout only reports back through the delegate given to init. Removal happens in
 * destroy, which unregisters the star callbacks, unpauses the star and, where this tip paused it,
 * the game, and then destroys the object.
 */
using UnityEngine;

public class HelpTipItem : MonoBehaviour
{	
	[SerializeField]
	private TextMesh m_help_text_mesh = null;
	
	[SerializeField]
	private UIButton m_dismiss_button = null;
	
	private StarManager.Destinations m_star_destination;
	
	private bool m_wait_for_tap = false;
	
	/// <summary>
	/// Lets help_tip_dismissed reach the star manager at most once, whichever of tap, timeout or
	/// destroy comes first.
	/// </summary>
	private bool m_dismissed_tip = false;
	
	private bool m_pause_on_activate = false;
	
	private GameBase.NoArgumentDelegate m_button_delegate = null;
	
	private StarManager m_star_manager_ref = null;

	/// <summary>
	/// Seconds before timed_destroy runs; zero or negative, like the default -1, means no timeout.
	/// </summary>
	private float m_time_to_live = -1;

	
	public void init(string help_text, StarManager.Destinations star_destination, bool wait_for_tap, bool pause_on_display, float time_to_live, GameBase.NoArgumentDelegate button_delegate)
	{
		if (m_help_text_mesh)
		{
			m_help_text_mesh.text = help_text;
		}
		
		if (m_dismiss_button)
		{
			// The callback is stored only when a dismiss button exists; without one, both the tap
			// path and the timeout call nothing.
			m_button_delegate = button_delegate;
			m_dismiss_button.AddInputDelegate(help_tip_dismiss);
			m_dismiss_button.Hide(true);
		}
		
		m_star_destination = star_destination;
		
		m_wait_for_tap = wait_for_tap;
		
		m_pause_on_activate = pause_on_display;
		
		// Stays hidden until the star cue fires, with both its renderers and its object turned
		// off.
		UnityHelper.set_renderer_recursively(transform, false);
		
		gameObject.SetActive(false);

		m_time_to_live = time_to_live;
	}
	
	public void activate_logic()
	{
		GameUIManagerPaplinko game_ui_manager_paplinko = GameUIManagerPaplinko.get_instance_paplinko();
		
		if (game_ui_manager_paplinko)
		{
			m_star_manager_ref = game_ui_manager_paplinko.get_star_manager();
			
			if (m_star_manager_ref)
			{
				if (m_wait_for_tap)
				{
					m_star_manager_ref.add_star_event(StarManager.HelpItemType.HELP_ANIMATION, m_star_destination);
					m_star_manager_ref.register_star_button_touched(help_tip_show_tip);
				}
				else
				{
					m_star_manager_ref.add_star_event(StarManager.HelpItemType.HELP, m_star_destination);
					m_star_manager_ref.register_star_destination_reached(destination_reached);
				}
			}
		}
	}
	
	private void destination_reached(StarManager.Destinations destinations)
	{
		// Arrivals at other destinations are ignored, and the listener stays registered until this
		// tip's destination is reached.
		if (destinations == m_star_destination)
		{
			m_star_manager_ref.help_tip_displayed();
			m_star_manager_ref.unregister_star_destination_reached(destination_reached);
			
			activate();
		}
	}
	
	private void activate()
	{
		if (gameObject)
		{
			gameObject.SetActive(true);
			
			UnityHelper.set_renderer_recursively(transform, true);
			
			if (m_pause_on_activate)
			{
				GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
				
				if (game_paplinko != null)
				{
					game_paplinko.pause_game(false);
				}
			}
			
			if (m_dismiss_button)
			{
				m_dismiss_button.Hide(false);
				// The button is unhidden, then its own renderer is switched off so its mesh does
				// not draw.
				m_dismiss_button.GetComponent<Renderer>().enabled = false;
			}

			if (m_time_to_live > 0) {
				Invoke ("timed_destroy", m_time_to_live);
			}
			
			if (m_star_manager_ref)
			{
				m_star_manager_ref.set_star_paused();
			}
		}
	}
	
	
	public void destroy()
	{
		if (m_star_manager_ref)
		{
			if (!m_dismissed_tip)
			{
				m_star_manager_ref.help_tip_dismissed();
				m_dismissed_tip = true;
			}
			
			m_star_manager_ref.unregister_star_destination_reached(destination_reached);
			m_star_manager_ref.unregister_star_button_touched(help_tip_show_tip);
			m_star_manager_ref.dismiss_star_button();
			
			m_star_manager_ref.set_star_unpaused();
		}
		
		if (m_pause_on_activate)
		{
			GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
			
			if (game_paplinko != null)
			{
				game_paplinko.unpause_game(false);
			}
		}
		
		Destroy(this.gameObject);
	}
	
	private void help_tip_show_tip()
	{
		if (m_star_manager_ref)
		{
			m_star_manager_ref.help_tip_displayed();
			m_star_manager_ref.unregister_star_button_touched(help_tip_show_tip);
		}
		
		activate();
	}
	
	private void help_tip_dismiss(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (m_star_manager_ref != null && !m_dismissed_tip)
			{
				m_star_manager_ref.help_tip_dismissed();
				m_dismissed_tip = true;
			}
			
			if (m_button_delegate != null)
			{
				m_button_delegate();
			}
		}
	}

	private void timed_destroy ()
	{
		if (m_star_manager_ref != null && !m_dismissed_tip)
		{
			m_star_manager_ref.help_tip_dismissed();
			m_dismissed_tip = true;
		}
		
		if (m_button_delegate != null)
		{
			m_button_delegate();
		}
	}
}
