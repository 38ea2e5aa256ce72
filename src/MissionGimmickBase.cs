/*
 * Base for a single mission component. start_or_resume_mission stores the owner's callbacks and
 * builds the display text. Subclasses call it first, subscribe to a game event and return their
 * own success, since the base returns false. They raise progress through update_mission_callback
 * and finish through end_mission, which counts, clears progress and tells the owner. The progress
 * counter is saved per list id and mission id.
 */
using UnityEngine;

public abstract class MissionGimmickBase : MonoBehaviour
{
	[SerializeField]
	protected int m_gimmick_mission_id = -1;
	
	[SerializeField]
	protected string m_mission_description = string.Empty;

	[SerializeField]
	protected int m_completion_amount = 1;
	protected int m_display_completion_amount = 0;
	
	/// <summary>
	/// Loaded progress survives a start unless the subclass calls reset_mission.
	/// </summary>
	protected int m_current_amount;
	private int m_times_completed;
	
	protected string m_current_mission_string = string.Empty;
	
	private System.Action m_end_mission_callback;
	private System.Action m_update_mission_callback;
	
	protected System.Func<bool> m_can_update_mission_delegate;
	
	public virtual bool start_or_resume_mission( System.Action end_mission_callback, System.Action update_mission_callback, System.Func<bool> can_update_mission_delegate )
	{
		m_end_mission_callback = end_mission_callback;
		m_update_mission_callback = update_mission_callback;
		m_can_update_mission_delegate = can_update_mission_delegate;
		
		// Replaces the literal text \total with the target: "Drop \total balls" with 5 becomes
		// "Drop 5 balls".
		m_current_mission_string = m_mission_description.Replace( "\\total", m_completion_amount.ToString() );
		
		return false;
	}
	
	public abstract void skip_mission();
	
	protected void reset_mission()
	{
		m_current_amount = 0;
	}
	
	protected void update_mission_callback()
	{
		if( m_update_mission_callback != null )
		{
			m_update_mission_callback();
		}
	}
	
	protected void end_mission()
	{
		m_times_completed++;
		
		// Progress is cleared before the owner hears of the end, so the same mission starts from
		// zero if run again.
		reset_mission();
		if( m_end_mission_callback != null )
		{
			m_end_mission_callback();
		}
	}
	
	public string get_mission_description()
	{
		return m_current_mission_string;
	}
	
	public int get_mission_identifier()
	{
		return m_gimmick_mission_id;
	}
	
	public void get_current_mission_values( out float amount, out float display_completion_amount, out float completion_amount )
	{
		amount = m_current_amount;
		display_completion_amount = m_display_completion_amount;
		completion_amount = m_completion_amount;
	}
	
	public void save_instance_data( int scene, int gimmick_list_id  )
	{
		if( m_gimmick_mission_id > -1 )
		{
			// List 2 and mission 7 write the key MGM::lst_2:msn_7:curr.
			SaveSystem.SetInt( "MGM::lst_" + gimmick_list_id + ":msn_" + m_gimmick_mission_id + ":curr", m_current_amount );
		}
	}
	
	public void load_instance_data( int scene, int gimmick_list_id  )
	{
		if( m_gimmick_mission_id > -1 )
		{
			// A missing key keeps the current value.
			m_current_amount = SaveSystem.GetInt( "MGM::lst_" + gimmick_list_id + ":msn_" + m_gimmick_mission_id + ":curr", m_current_amount );
		}
	}
}
