/*
 * Counts every second ball bounce reported by PaplinkoManager's bounce event while the owner's
 * delegate allows updates, and ends once the count reaches its target.
 */
using UnityEngine;

public class MissionBallBounce : MissionGimmickBase
{
    /// <summary>
    /// Flips on each allowed bounce, and only the flip to true counts, so bounces 1, 3 and 5 count:
    /// a target of 3 needs 5 allowed bounces. It is not reset on start.
    /// </summary>
    private bool m_first_ball_bounce = false;
    
	public override bool start_or_resume_mission( System.Action end_mission_callback, System.Action update_mission_callback, System.Func<bool> can_update_mission_delegate )
	{
		base.start_or_resume_mission( end_mission_callback, update_mission_callback, can_update_mission_delegate );
		
		// The base call's false result is ignored; success depends only on subscribing to the
		// bounce event.
		return init();
	}
	
	private bool init()
	{
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		
		if( paplinko_manager )
		{
			paplinko_manager.on_ball_bounce_event += update_mission;
			
			return true;
		}
		
		return false;
	}
	
	private void update_mission()
	{
		if( m_can_update_mission_delegate() )
		{
            m_first_ball_bounce = !m_first_ball_bounce;

            if (m_first_ball_bounce)
            {
                m_current_amount++;

                update_mission_callback();

                if (m_current_amount >= m_completion_amount)
                {
                    remove_mission_callbacks();

                    end_mission();
                }
            }
		}
	}
	
	private void remove_mission_callbacks()
	{
		PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();
		
		if( paplinko_manager != null )
		{
			paplinko_manager.on_ball_bounce_event -= update_mission;
		}
	}
	
	public override void skip_mission ()
	{
		remove_mission_callbacks();
	}
}
