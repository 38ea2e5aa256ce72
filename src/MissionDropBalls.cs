/*
 * Counts balls dropped, shot or both, as two serialized flags select, while the owner's delegate
 * allows updates, and ends at its target. Saved progress carries over, since starting does not
 * reset it.
 */
using UnityEngine;

public class MissionDropBalls : MissionGimmickBase
{
	[SerializeField]
	private	bool m_count_drops_for_mission = true;
	[SerializeField]
	private	bool m_count_shoots_for_mission = false;
	
	public override bool start_or_resume_mission( System.Action end_mission_callback, System.Action update_mission_callback, System.Func<bool> can_update_mission_delegate )
	{
		base.start_or_resume_mission( end_mission_callback, update_mission_callback, can_update_mission_delegate );
		
		return init_mission_callbacks();
	}
	
	public override void skip_mission ()
	{
		remove_mission_callbacks();
	}
	
	private bool init_mission_callbacks()
	{
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		
		if( paplinko_manager != null )
		{
			if( m_count_drops_for_mission )
			{
				paplinko_manager.on_ball_dropped_event += update_mission;
			}
			
			if( m_count_shoots_for_mission )
			{
				paplinko_manager.on_ball_shot_event += update_mission;
			}
			
			// Success needs only the manager; with both flags off it still returns true.
			return true;
		}
		
		return false;
	}
	
	private void remove_mission_callbacks()
	{
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		
		if( paplinko_manager != null )
		{
			if( m_count_drops_for_mission )
			{
				paplinko_manager.on_ball_dropped_event -= update_mission;
			}
			
			if( m_count_shoots_for_mission )
			{
				paplinko_manager.on_ball_shot_event -= update_mission;
			}
		}
	}
	
	private void update_mission()
	{
		if( m_can_update_mission_delegate() )
		{
			m_current_amount++;
			
			update_mission_callback();
			
			if( m_current_amount >= m_completion_amount )
			{
				// Unsubscribing before end_mission stops further events from counting past
				// completion.
				remove_mission_callbacks();
			
				end_mission ();
			}
		}
	}
}
