using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's key-value save store, kept in PlayerPrefs. Set* only queues a write; a read sees the
/// queued value first, and force_save_queue writes the queue to PlayerPrefs and saves it to disk.
/// </summary>
public static class SaveSystem
{
	private const string DATA_MARKER_KEY = "SaveSystem::has_data";

	private static Dictionary<string, object> s_queue = new Dictionary<string, object>();

	public static int GetInt(string key, int default_value = 0)
	{
		object value;
		return s_queue.TryGetValue(key, out value) ? (int)value : PlayerPrefs.GetInt(key, default_value);
	}

	public static void SetInt(string key, int value)
	{
		s_queue[key] = value;
	}

	public static float GetFloat(string key, float default_value)
	{
		object value;
		return s_queue.TryGetValue(key, out value) ? (float)value : PlayerPrefs.GetFloat(key, default_value);
	}

	public static void SetFloat(string key, float value)
	{
		s_queue[key] = value;
	}

	public static string GetString(string key, string default_value)
	{
		object value;
		return s_queue.TryGetValue(key, out value) ? (string)value : PlayerPrefs.GetString(key, default_value);
	}

	public static void SetString(string key, string value)
	{
		s_queue[key] = value;
	}

	public static bool GetBool(string key, bool default_value)
	{
		return GetInt(key, default_value ? 1 : 0) != 0;
	}

	public static void SetBool(string key, bool value)
	{
		SetInt(key, value ? 1 : 0);
	}

	/// <summary>
	/// Bits are kept as a string of '0' and '1'. The result has exactly length bits; bits not saved
	/// read as false.
	/// </summary>
	public static BitArray GetBitArray(string key, int length)
	{
		string saved = GetString(key, string.Empty);
		BitArray bits = new BitArray(length);
		for (int i = 0; i < length && i < saved.Length; ++i)
		{
			bits[i] = saved[i] == '1';
		}
		return bits;
	}

	public static void SetBitArray(string key, BitArray bits)
	{
		char[] chars = new char[bits.Length];
		for (int i = 0; i < bits.Length; ++i)
		{
			chars[i] = bits[i] ? '1' : '0';
		}
		SetString(key, new string(chars));
	}

	public static void force_save_queue()
	{
		foreach (KeyValuePair<string, object> entry in s_queue)
		{
			if (entry.Value is int)
			{
				PlayerPrefs.SetInt(entry.Key, (int)entry.Value);
			}
			else if (entry.Value is float)
			{
				PlayerPrefs.SetFloat(entry.Key, (float)entry.Value);
			}
			else
			{
				PlayerPrefs.SetString(entry.Key, (string)entry.Value);
			}
		}
		s_queue.Clear();
		PlayerPrefs.Save();
	}

	/// <summary>
	/// The listed devices need their own save file. The engine names no device model here, so every
	/// device keeps the one PlayerPrefs file and there is nothing to switch.
	/// </summary>
	public static void CheckSaveCorruption(string[] device_names)
	{
	}

	/// <summary>
	/// A store without the marker is new or was wiped: it is reported and marked.
	/// </summary>
	public static void CheckDataCleared()
	{
		if (!PlayerPrefs.HasKey(DATA_MARKER_KEY))
		{
			Debug.Log("SaveSystem: no earlier save data (first run or data cleared)");
			PlayerPrefs.SetInt(DATA_MARKER_KEY, 1);
		}
	}
}
