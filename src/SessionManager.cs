using System;
using UnityEngine;

/// <summary>
/// Hands the application's pause, resume and quit on as static events. A resume starts a new
/// session unless start_new_session_on_resume was cleared, as it is while an ad has the screen.
/// It lives on the persistent objects that the loading screen makes.
/// </summary>
public class SessionManager : MonoBehaviour
{
	public static event Action<bool> OnApplicationPauseEvent;
	public static event Action<bool> OnApplicationResumeEvent;
	public static event Action OnApplicationQuitEvent;

	public static bool start_new_session_on_resume = true;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void OnApplicationPause(bool pause)
	{
		Action<bool> handler = pause ? OnApplicationPauseEvent : OnApplicationResumeEvent;
		if (handler != null)
		{
			handler(start_new_session_on_resume);
		}
	}

	private void OnApplicationQuit()
	{
		if (OnApplicationQuitEvent != null)
		{
			OnApplicationQuitEvent();
		}
	}
}
