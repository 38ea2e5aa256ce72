// Stands in for the UI plug-in's pointer input (EZ GUI style): the pointer record handed to a control's
// input delegates, and the entry through which the host and tests deliver a pointer event to a control.
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT
	{
		PRESS,
		RELEASE,
		TAP,
		MOVE,
		MOVE_OFF,
		DRAG,
		RELEASE_OFF,
		RELEASE_OUTSIDE
	}

	public INPUT_EVENT evt;
	public AutoSpriteControlBase targetObj;
	public RaycastHit hitInfo;
	public bool isTap;
	public bool active;
	public Vector3 inputDelta;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

// One pointer: a press starts it, and it stays a tap until it moves away from where it was pressed.
public static class UIInput
{
	const float TAP_DISTANCE = 0.01f;

	static Vector3 s_press_point;
	static Vector3 s_last_point;
	static bool s_is_tap;

	public static void send(AutoSpriteControlBase control, POINTER_INFO.INPUT_EVENT evt, Vector3 point)
	{
		if (evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			s_press_point = point;
			s_last_point = point;
			s_is_tap = true;
		}
		else if (Vector3.Distance(point, s_press_point) > TAP_DISTANCE)
		{
			s_is_tap = false;
		}

		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		ptr.targetObj = control;
		ptr.hitInfo.point = point;
		ptr.isTap = s_is_tap;
		ptr.active = evt == POINTER_INFO.INPUT_EVENT.PRESS || evt == POINTER_INFO.INPUT_EVENT.DRAG;
		ptr.inputDelta = point - s_last_point;
		s_last_point = point;
		control.OnInput(ref ptr);
	}

	// A release over the control where it was pressed reaches it as a TAP.
	public static void tap(AutoSpriteControlBase control, Vector3 point)
	{
		send(control, POINTER_INFO.INPUT_EVENT.PRESS, point);
		send(control, POINTER_INFO.INPUT_EVENT.TAP, point);
	}
}
