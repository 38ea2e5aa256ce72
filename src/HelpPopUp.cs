/*
 * Plays a scripted help sequence: after a delay a star sprite appears with the first text, then
 * walks to a target object, and then the second text appears. Calling init starts the sequence and
 * ties the popup's removal to a change to the main panel. The dismiss button is hooked up only
 * once the walk has finished. Both removal paths unregister the panel delegate before destroying
 * the object, so the manager holds no callback to a destroyed popup.
 */
using UnityEngine;
using System.Collections;

public class HelpPopUp : MonoBehaviour
{
	[SerializeField]
	private GameObject m_first_text_object	= null;
	[SerializeField]
	private GameObject m_second_text_object	= null;
	[SerializeField]
	private GameObject m_star_final_destination	= null;
	
	[SerializeField]
	private PackedSprite m_star_sprite			= null;
	[SerializeField]
	private UIButton m_dismiss_button			= null;
	
	[SerializeField]
	private float m_inital_delay = 1.0f;
	[SerializeField]
	private float m_time_till_walk = 2.0f;
	[SerializeField]
	private float m_walk_time = 1.0f;
	
	public void init()
	{
		if (m_star_sprite)
		{
			m_star_sprite.gameObject.SetActive(false);
		}
		
		if (m_first_text_object)
		{
			m_first_text_object.SetActive(false);
		}
		
		if (m_second_text_object)
		{
			m_second_text_object.SetActive(false);
		}
		
		GameUIManager game_ui_manager = GameUIManager.get_instance();
		
		if (game_ui_manager)
		{
			game_ui_manager.register_panel_change_delegate(destroy_help_popup, GameUIManager.PanelChange.PANEL_MAIN);
		}
		
		if (m_star_sprite)
		{
			StartCoroutine(wait_then_move());
		}
	}
	
	public IEnumerator wait_then_move()
	{
		yield return new WaitForSeconds(m_inital_delay);
		
		if (m_star_sprite)
		{
			m_star_sprite.gameObject.SetActive(true);
		}
		
		if (m_first_text_object)
		{
			m_first_text_object.SetActive(true);
		}
		
		m_star_sprite.PlayAnim(0);
		
		yield return new WaitForSeconds(m_time_till_walk);
		
		if (m_first_text_object)
		{
			m_first_text_object.SetActive(false);
		}

		m_star_sprite.PlayAnim(1);
		
		// Each frame t grows by deltaTime / m_walk_time. With m_walk_time 2 at 30 frames per
		// second, t rises about 0.0167 per frame and the walk lasts about 60 frames. If
		// m_walk_time is 0 the inverse is infinite and the loop ends after one frame.
		float walk_time_inverse = 1.0f / m_walk_time;
		
		Vector3 start_position = m_star_sprite.transform.position;
		
		float t = 0.0f;
		
		while (t < 1.0f)
		{
			// The destination position is read every frame, so a target that moves during the walk
			// is followed.
			m_star_sprite.transform.position = Vector3.Lerp(start_position, m_star_final_destination.transform.position, t);
			yield return new WaitForEndOfFrame();
			t += walk_time_inverse * Time.deltaTime;
		}
		
		m_star_sprite.PlayAnim(2);
		
		if (m_second_text_object)
		{
			m_second_text_object.SetActive(true);
		}
		
		if (m_dismiss_button)
		{
			m_dismiss_button.AddInputDelegate(this.button_delegate);
		}
	}
	
	public void destroy_help_popup()
	{
		// Does nothing for an object that is already inactive in the hierarchy.
		if (gameObject != null && gameObject.activeInHierarchy)
		{
			GameUIManager game_ui_manager = GameUIManager.get_instance();
			if (game_ui_manager)
			{
				game_ui_manager.unregister_panel_change_delegate(destroy_help_popup, GameUIManager.PanelChange.PANEL_MAIN);
			}
			
			Destroy(gameObject);
		}
	}
	
	private void button_delegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			GameUIManager game_ui_manager = GameUIManager.get_instance();
			
			if (game_ui_manager)
			{
				game_ui_manager.unregister_panel_change_delegate(destroy_help_popup, GameUIManager.PanelChange.PANEL_MAIN);
			}
			
			Destroy(gameObject);
		}
	}
}
