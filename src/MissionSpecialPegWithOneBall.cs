/*
 * Listens for PaplinkoManager's count of special pegs hit by one ball and ends once a reported
 * count reaches the target.
 */
using UnityEngine;

public class MissionSpecialPegWithOneBall : MissionGimmickBase
{
    public override bool start_or_resume_mission(System.Action end_mission_callback, System.Action update_mission_callback, System.Func<bool> can_update_mission_delegate)
    {
        base.start_or_resume_mission(end_mission_callback, update_mission_callback, can_update_mission_delegate);

        return init();
    }

    private bool init()
    {
        PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();

        if (paplinko_manager != null)
        {
            paplinko_manager.on_special_peggles_hit_with_one_ball_event += update_mission;
            return true;
        }

        return false;
    }

    private void update_mission(int number_hit)
    {
        if (m_can_update_mission_delegate() )
        {
            // Progress takes the reported count instead of adding to it, so a later, lower report
            // lowers it. Example with target 4: reports of 2 then 5 show 2, then end the mission
            // at 5.
            m_current_amount = number_hit;

            update_mission_callback();

            if (m_current_amount >= m_completion_amount)
            {
                // Unsubscribed before end_mission, so reports after completion change nothing.
                remove_mission_callbacks();

                end_mission();
            }
        }
    }

    private void remove_mission_callbacks()
    {
        PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();

        if (paplinko_manager != null)
        {
            paplinko_manager.on_special_peggles_hit_with_one_ball_event -= update_mission;
        }
    }

    public override void skip_mission()
    {
        remove_mission_callbacks();
    }
}
