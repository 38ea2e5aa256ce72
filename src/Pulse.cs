/*
 * Scales its object up and back down in a repeating triangle wave, pausing between pulses, and
 * resets to the starting scale when disabled.
 */
using UnityEngine;

public class Pulse : MonoBehaviour
{
	[SerializeField] private float m_pulse_interval = 1.75f;
	[SerializeField] private float m_pulse_delay = 1.0f;
    [SerializeField] private float m_scale_up_amount = 0.2f;
    
    private Vector3 m_original_scale = Vector3.one;

    public void Start()
    {
        m_original_scale = this.transform.localScale;
    }
    
	public void Update()
	{
	    // With the defaults, one cycle lasts 2.75 s. The first 1.0 s is the delay, and the next
	    // 1.75 s is the pulse.
	    float add = Time.time % (m_pulse_interval + m_pulse_delay);
		add -= m_pulse_delay;
		
		if(add < 0.0f)
		{
		    // pulse delay
		    return;
		}
		
	    // Rises from 0 to 1 and back to 0. For example, at 1.875 s, add is 0.875, and 0.875/1.75
	    // gives 0.5, so the result is 1 and the full 0.2 is added.
	    add = 1.0f - Mathf.Abs((add / m_pulse_interval - 0.5f) * 2.0f);
		
	    // Multiplying by each axis's sign makes mirrored, negative-scale axes grow in size too.
	    this.transform.localScale = m_original_scale + new Vector3(m_scale_up_amount * add * Mathf.Sign(m_original_scale.x), m_scale_up_amount * add * Mathf.Sign(m_original_scale.y), m_scale_up_amount * add * Mathf.Sign(m_original_scale.z));
	}
	
	public void enable()
	{
        this.enabled = true;
	}
	
	public void disable()
	{
	    this.enabled = false;
        this.transform.localScale= m_original_scale;
	}
}
