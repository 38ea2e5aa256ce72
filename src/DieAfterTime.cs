/*
 * Destroys its GameObject once the summed frame times pass m_time_to_destroy seconds.
 */
using UnityEngine;

public class DieAfterTime : MonoBehaviour
{
	
	private float m_time_alive;
	
	[SerializeField]
	private float m_time_to_destroy = 3.0f;

	// Update is called once per frame
	private void Update ()
	{
		m_time_alive += Time.deltaTime;
		
		if ( m_time_alive > m_time_to_destroy )
		{
			Destroy( gameObject );
		}
	}
}
