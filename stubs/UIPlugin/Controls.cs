// Stands in for the UI plug-in's controls (EZ GUI style): AutoSpriteControlBase, UIButton, UIActionBtn,
// UIStateToggleBtn, UIBtnChangePanel and UIListItem. A pointer event reaches OnInput (see UIInput); a
// tap does the control's own work, then the input delegates get the pointer. Nothing is drawn or heard.
using System.Reflection;
using UnityEngine;

public class AutoSpriteControlBase : SpriteBase
{
	public bool controlIsEnabled = true;
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";

	EZInputDelegate m_input_delegate;

	public void AddInputDelegate(EZInputDelegate del)
	{
		m_input_delegate += del;
	}

	public void SetInputDelegate(EZInputDelegate del)
	{
		m_input_delegate = del;
	}

	// A disabled, hidden or inactive control ignores the pointer.
	public virtual void OnInput(ref POINTER_INFO ptr)
	{
		if (!controlIsEnabled || m_hidden || !gameObject.activeInHierarchy)
		{
			return;
		}
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			on_tap();
		}
		if (m_input_delegate != null)
		{
			m_input_delegate(ref ptr);
		}
	}

	// Calls methodToInvoke, a no-argument method of any access (static too), on scriptWithMethodToInvoke.
	protected virtual void on_tap()
	{
		if (!scriptWithMethodToInvoke || string.IsNullOrEmpty(methodToInvoke))
		{
			return;
		}
		BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (System.Type t = scriptWithMethodToInvoke.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo method = t.GetMethod(methodToInvoke, flags, null, System.Type.EmptyTypes, null);
			if (method != null)
			{
				method.Invoke(scriptWithMethodToInvoke, BindingFlags.DoNotWrapExceptions, null, null, null);
				return;
			}
		}
		Debug.LogError("Trying to invoke method " + scriptWithMethodToInvoke.GetType().Name + "." + methodToInvoke + " which does not exist.");
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL,
		DISABLED
	}

	static System.Action<GameObject> s_button_pressed;

	public AudioSource soundOnClick;

	// Heard on every tap of any button, with the button's object.
	public static void register_button_pressed_delegate(System.Action<GameObject> del)
	{
		s_button_pressed += del;
	}

	public void SetControlState(CONTROL_STATE state)
	{
		controlIsEnabled = state != CONTROL_STATE.DISABLED;
	}

	protected override void on_tap()
	{
		if (s_button_pressed != null)
		{
			s_button_pressed(gameObject);
		}
		base.on_tap();
	}
}

public class UIActionBtn : UIButton
{
}

public class UIBtnChangePanel : UIButton
{
	public string panel = "";
	public UIPanelManager panelManager;

	protected override void on_tap()
	{
		base.on_tap();
		if (panelManager)
		{
			panelManager.BringIn(panel);
		}
	}
}

public class UIListItem : UIButton
{
	public System.Action actionToInvoke;

	protected override void on_tap()
	{
		base.on_tap();
		if (actionToInvoke != null)
		{
			actionToInvoke();
		}
	}
}

// A tap moves to the next state; the states are named by m_state_names.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] m_state_names = new string[] { "On", "Off" };
	public int defaultState;
	public AudioSource soundToPlay;

	int m_state = -1;

	public void SetToggleState(int state)
	{
		m_state = state;
	}

	public void SetToggleState(string state_name)
	{
		int state = System.Array.IndexOf(m_state_names, state_name);
		if (state >= 0)
		{
			m_state = state;
		}
	}

	public string get_state_name()
	{
		return m_state_names[m_state < 0 ? defaultState : m_state];
	}

	protected virtual void OnEnable()
	{
	}

	public virtual void OnDestroy()
	{
	}

	protected override void on_tap()
	{
		m_state = ((m_state < 0 ? defaultState : m_state) + 1) % m_state_names.Length;
		base.on_tap();
	}
}
