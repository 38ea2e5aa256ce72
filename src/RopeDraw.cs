using UnityEngine;

/// <summary>
/// The slingshot band: this object's LineRenderer is drawn from the anchor to the ball every frame.
/// </summary>
public class RopeDraw : MonoBehaviour
{
	private GameObject m_anchor;
	private GameObject m_ball;
	private LineRenderer m_line;

	public void init(GameObject anchor, GameObject ball)
	{
		m_anchor = anchor;
		m_ball = ball;
		m_line = GetComponent<LineRenderer>();
		LateUpdate();
	}

	private void LateUpdate()
	{
		if (m_line && m_anchor && m_ball)
		{
			m_line.SetPosition(0, m_anchor.transform.position);
			m_line.SetPosition(1, m_ball.transform.position);
		}
	}
}
