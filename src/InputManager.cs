using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raises OnTouchResultEvent on each frame in which touches begin. It lives on the persistent
/// objects that the loading screen makes, so it keeps running across scenes.
/// </summary>
public class InputManager : MonoBehaviour
{
	public static event Action<List<TouchResult>> OnTouchResultEvent;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void Update()
	{
		List<TouchResult> results = new List<TouchResult>();
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began)
			{
				results.Add(new TouchResult(touch.position));
			}
		}
		if (results.Count > 0 && OnTouchResultEvent != null)
		{
			OnTouchResultEvent(results);
		}
	}
}
