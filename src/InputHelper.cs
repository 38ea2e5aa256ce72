using UnityEngine;

/// <summary>
/// Touch input read from the engine's Input.
/// </summary>
public static class InputHelper
{
	public static int get_touch_count()
	{
		return Input.touchCount;
	}

	public static TouchPhase get_touch_phase(int index)
	{
		return Input.GetTouch(index).phase;
	}

	/// <summary>
	/// The main camera's ray through the first touch.
	/// </summary>
	public static Ray get_screen_point_to_ray()
	{
		return Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
	}
}
