/*
 * Loops an effect over a list of objects while this GameObject is active. All objects are turned
 * off, then lit one by one, then the whole set blinks a set number of times. In flash-only mode, a
 * long wait with everything off replaces the one-by-one step.
 */
using UnityEngine;
using System.Collections;

public class SequentialActivation : MonoBehaviour
{
	[SerializeField] private float m_time_between_turning_on_objects = 0.5f;
	[SerializeField] private int m_number_of_final_flashes = 1;
	[SerializeField] private float m_time_between_only_flashes = 5f;
	[SerializeField] private GameObject[] m_sequential_objects;
	[SerializeField] private bool m_only_flash;
	private bool m_coroutine_playing;
	// Use this for initialization
	private void Start ()
	{
		StartCoroutine( sequential_activation_coroutine() );
	}

	private void OnEnable()
	{
		// Unity halts coroutines when the object is disabled, which leaves the busy flag set.
		// Clearing it here lets the new run start.
		StopAllCoroutines();
		m_coroutine_playing = false;
		StartCoroutine( sequential_activation_coroutine() );
	}

	IEnumerator sequential_activation_coroutine()
	{
		// This guards against two runs at once. On first activation OnEnable starts a run before
		// Start does, so Start's run finds the flag set and ends.
		if( m_coroutine_playing == false )
		{
			m_coroutine_playing = true;
		
			while( gameObject.activeInHierarchy == true )
			{
				set_sequential_objects_active( false );

				if( m_only_flash == false )
				{
					for( int i = 0; i < m_sequential_objects.Length; i++ )
					{
						if( m_sequential_objects[i] ) m_sequential_objects[i].SetActive( true );
						yield return new WaitForSeconds( m_time_between_turning_on_objects );
					}
				}
				else
				{
					yield return new WaitForSeconds( m_time_between_only_flashes );
				}
			
				for( int i = 0; i < m_number_of_final_flashes; i++ ) 
				{
					set_sequential_objects_active( false );
					yield return new WaitForSeconds( m_time_between_turning_on_objects );
					set_sequential_objects_active( true );
					yield return new WaitForSeconds( m_time_between_turning_on_objects );	
				}
			}
			set_sequential_objects_active( false );

			m_coroutine_playing = false;
		}
	}

	private void set_sequential_objects_active( bool active )
	{
		foreach( GameObject game_object in m_sequential_objects )
		{
			if( game_object ) game_object.SetActive( active );
		}
	}
}
