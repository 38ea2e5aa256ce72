/*
 * Steps through a serialized array of mission components one at a time, keeping a current index
 * and a completion count that are saved under keys built from m_gimmick_list_id. start_mission
 * hands the current mission wrappers around update_mission and end_current_mission, plus the
 * owner's can-update delegate stored by init. The mission reports progress through update_mission,
 * which forwards to the owner and saves that mission's counter. It finishes through
 * end_current_mission, which advances the index and then notifies the owner. The description and
 * value getters check the index first, so an index past the end yields empty text and zeros.
 */
using UnityEngine;

[System.Serializable]
public class GimmickMissionList
{
	[SerializeField]
	private	bool	m_loop_mission_list = true;
	
	[SerializeField]
	private MissionGimmickBase[] m_gimmick_mission_list;
	
	[SerializeField]
	private int m_gimmick_list_id;
	private int m_gimmick_mission_index;
	private int m_number_of_missions_completed;
	
	private System.Action m_end_mission_callback;
	private System.Action m_update_mission_callback;
	
	private System.Func<bool> m_can_update_mission_delegate;
	
	public void init( System.Action end_mission_callback, System.Action update_mission_callback, System.Func<bool> can_update_mission_delegate )
	{
		m_end_mission_callback = end_mission_callback;
		m_update_mission_callback = update_mission_callback;
		m_can_update_mission_delegate = can_update_mission_delegate;
	}
	
	public MissionGimmickBase get_current_mission()
	{
		return null;
	}
	
	/// <summary>
	/// Returns true when the current mission hooked itself up. On false the index moves on one
	/// step, and the caller must call again to try the next entry. A non-looping list past its end
	/// returns false without moving. Example with 3 entries and looping on: index 3 wraps to 0 and
	/// entry 0 is started.
	/// </summary>
	public bool start_mission()
	{
		if( m_loop_mission_list && m_gimmick_mission_index >= m_gimmick_mission_list.Length )
		{
			m_gimmick_mission_index = 0;
		}
		
		if( MathHelper.within( m_gimmick_mission_index, 0, m_gimmick_mission_list.Length ) )
		{
			if( m_gimmick_mission_list[ m_gimmick_mission_index ].start_or_resume_mission( new System.Action( end_current_mission ), new System.Action( update_mission ), m_can_update_mission_delegate ) )
			{
				return true;
			}
			else
			{
				m_gimmick_mission_index++;
			}
		}
		
		return false;
	}
	
	private void update_mission()
	{
		if( m_update_mission_callback != null )
		{
			m_update_mission_callback();
		}
		
		// The mission keys do not hold the scene, so this call and save_instance_data, which
		// passes 0, write the same key.
		m_gimmick_mission_list[ m_gimmick_mission_index ].save_instance_data( GameBase.get_scene_number_static(), m_gimmick_list_id );
	}
	
	public void skip_current_mission()
	{
		if( MathHelper.within( m_gimmick_mission_index, 0, m_gimmick_mission_list.Length ) && m_gimmick_mission_list[ m_gimmick_mission_index ] )
		{
			m_gimmick_mission_list[ m_gimmick_mission_index ].skip_mission();
		}
		
		// Skipping neither counts a completion nor calls the end callback; with looping off the
		// index stays, so the next start_mission starts the same entry again.
		if( m_loop_mission_list )
		{
			m_gimmick_mission_index++;
		}
	}
	
	public void end_current_mission()
	{
		// The index moves before the owner is notified, so anything read from inside the callback
		// already sees the next entry.
		m_gimmick_mission_index++;
		m_number_of_missions_completed++;
		
		if( m_end_mission_callback != null )
		{
			m_end_mission_callback();
		}
	}
	
	public string get_mission_description()
	{
		if( MathHelper.within( m_gimmick_mission_index, 0, m_gimmick_mission_list.Length ) && m_gimmick_mission_list[ m_gimmick_mission_index ] )
		{
			return m_gimmick_mission_list[ m_gimmick_mission_index ].get_mission_description();
		}
		
		return string.Empty;
	}

	public void get_current_mission_values( out float amount, out float display_completion_amount, out float completion_amount )
	{
		if( MathHelper.within( m_gimmick_mission_index, 0, m_gimmick_mission_list.Length ) && m_gimmick_mission_list[ m_gimmick_mission_index ] )
		{
			m_gimmick_mission_list[ m_gimmick_mission_index ].get_current_mission_values( out amount, out display_completion_amount, out completion_amount );
		}
		else
		{
			amount = 0;
			display_completion_amount = 0;
			completion_amount = 0;
		}
	}
	
	public int get_times_completed()
	{
		return m_number_of_missions_completed;
	}

	public void save_instance_data( int scene )
	{
		// With list id 3 the keys are GML_3::idx and GML_3::times.
		SaveSystem.SetInt( "GML_" + m_gimmick_list_id + "::idx", m_gimmick_mission_index );
		SaveSystem.SetInt( "GML_" + m_gimmick_list_id + "::times", m_number_of_missions_completed );
		
		if( MathHelper.within( m_gimmick_mission_index, 0, m_gimmick_mission_list.Length ) && m_gimmick_mission_list[ m_gimmick_mission_index ] )
		{
			m_gimmick_mission_list[ m_gimmick_mission_index ].save_instance_data( 0, m_gimmick_list_id );
		}
	}
	
	public void load_instance_data( int scene )
	{
		// The current values are the defaults, so keys never written leave the fields as they are.
		// Only the mission at the loaded index gets its counter back, and it is not started here.
		m_gimmick_mission_index = SaveSystem.GetInt( "GML_" + m_gimmick_list_id + "::idx", m_gimmick_mission_index );
		m_number_of_missions_completed = SaveSystem.GetInt( "GML_" + m_gimmick_list_id + "::times", m_number_of_missions_completed );
		
		if( MathHelper.within( m_gimmick_mission_index, 0, m_gimmick_mission_list.Length ) && m_gimmick_mission_list[ m_gimmick_mission_index ] )
		{
			m_gimmick_mission_list[ m_gimmick_mission_index ].load_instance_data( 0, m_gimmick_list_id );
		}
	}
}
