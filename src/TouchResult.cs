using UnityEngine;

/// <summary>
/// One touch that began this frame.
/// </summary>
public class TouchResult
{
	public Vector2 m_position;

	public TouchResult(Vector2 position)
	{
		m_position = position;
	}
}
