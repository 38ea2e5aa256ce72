/*
 * Swaps a random existing peg for an instance of a chosen prefab and finishes when that peg is
 * destroyed. Progress counts the hits on it, and the target is the peg's hit count until
 * destruction.
 */
using UnityEngine;

public class MissionDestroySpecificPeg : MissionGimmickBase
{	
	[SerializeField]
	private	PeggleBase	m_mission_peg_prefab = null;
	private PeggleBase m_peggle_instance;
	
	public override bool start_or_resume_mission( System.Action end_mission_callback, System.Action update_mission_callback, System.Func<bool> can_update_mission_delegate )
	{
		base.start_or_resume_mission( end_mission_callback, update_mission_callback, can_update_mission_delegate );
		
		// Progress is cleared rather than resumed, since a fresh peg is placed on each start.
		reset_mission();
		
		return init_mission();
	}
	
	private bool init_mission()
	{
		PeggleManager peggle_manager = PeggleManager.get_instance();
		
		if( peggle_manager != null && m_mission_peg_prefab != null )
		{
			// The destroy callback goes to the manager; a null result means no peg could be
			// replaced, and the mission reports failure.
			m_peggle_instance = peggle_manager.replace_random_existing_peg( m_mission_peg_prefab, mission_peg_destroyed );
			
			if( m_peggle_instance == null )
			{
				return false;
			}
			
			m_peggle_instance.register_peggle_hit_callback( mission_peg_hit );
			
			// The target comes from the spawned peg rather than the serialized value, so the
			// description built in the base call is built again with it.
			m_completion_amount = m_peggle_instance.get_hits_until_destruction();
			m_current_mission_string = m_mission_description.Replace( "\\total", m_completion_amount.ToString() );
			
			return m_peggle_instance != null;
		}
		
		return false;
	}
	
	/// <summary>
	/// Hits and destruction are counted without asking m_can_update_mission_delegate.
	/// </summary>
	private void mission_peg_hit()
	{
		m_current_amount++;
		update_mission_callback();
	}
	
	private void mission_peg_destroyed()
	{
		update_mission_callback();
		end_mission();
	}
	
	public override void skip_mission()
	{
		PeggleManager peggle_manager = PeggleManager.get_instance();
		
		if( peggle_manager != null )
		{
			// Skipping gives the mission peg back to the manager.
			peggle_manager.return_peg_to_peggle_base( m_peggle_instance );
		}
	}
}
