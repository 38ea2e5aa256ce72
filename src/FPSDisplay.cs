using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
	[SerializeField]
	private bool m_fps_on = true;

	private TextMesh m_fps_text_mesh;

	// Use this for initialization
	private void Start ()
	{
		// The TextMesh is looked up only here, so turning m_fps_on on after Start shows nothing.
		if ( m_fps_on == true )
		{
			// get the text mesh
			m_fps_text_mesh = gameObject.GetComponent< TextMesh >();
		}
	}

	// Update is called once per frame
	private void Update ()
	{
		//perform the FPS calculations
		if ( m_fps_on == true && m_fps_text_mesh == true )
		{
			// For example, a smoothDeltaTime of 0.016 displays "FPS: 62.50".
			m_fps_text_mesh.text = "FPS: " + ( 1 / Time.smoothDeltaTime ).ToString( "00.00" );
		}
	}
}
