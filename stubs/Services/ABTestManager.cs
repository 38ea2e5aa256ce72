// Stands in for the A/B-test SDK (Leanplum). There is no server: the downloads finish on the next
// frame with nothing downloaded, so ABVariables keep their defaults; with no network
// (NetworkStateManager.isConnected false) they never finish.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ABTestManager : MonoBehaviour
{
	private static ABTestManager s_instance;

	private bool m_downloading;

	public static event Action OnDownloadsFinished;

	public static ABTestManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject holder = new GameObject("ABTestManager");
				DontDestroyOnLoad(holder);
				s_instance = holder.AddComponent<ABTestManager>();
			}
			return s_instance;
		}
	}

	public void initialize(string user_id, Dictionary<string, object> user_attributes)
	{
		m_downloading = true;
	}

	private void Update()
	{
		if (m_downloading && NetworkStateManager.isConnected)
		{
			m_downloading = false;
			OnDownloadsFinished?.Invoke();
		}
	}
}
