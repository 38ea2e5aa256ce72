using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The game's key-value save store, kept in PlayerPrefs, or on a device listed for it in a save file
/// of the device's own. Set* only queues a write; a read sees the queued value first, and
/// force_save_queue writes the queue to the store and saves it to disk.
/// </summary>
public static class SaveSystem
{
	private const string DATA_MARKER_KEY = "SaveSystem::has_data";

	private static Dictionary<string, object> s_queue = new Dictionary<string, object>();

	// The device's own save file, if CheckSaveCorruption chose one in this launch or an earlier one,
	// and the values kept in it.
	private static string s_device_file = null;
	private static bool s_device_file_read = false;
	private static Dictionary<string, object> s_device_values = new Dictionary<string, object>();

	public static int GetInt(string key, int default_value = 0)
	{
		object value;
		return find(key, out value) ? (int)value : s_device_file != null ? default_value : PlayerPrefs.GetInt(key, default_value);
	}

	public static void SetInt(string key, int value)
	{
		s_queue[key] = value;
	}

	public static float GetFloat(string key, float default_value)
	{
		object value;
		return find(key, out value) ? System.Convert.ToSingle(value) : s_device_file != null ? default_value : PlayerPrefs.GetFloat(key, default_value);
	}

	public static void SetFloat(string key, float value)
	{
		s_queue[key] = value;
	}

	public static string GetString(string key, string default_value)
	{
		object value;
		return find(key, out value) ? (string)value : s_device_file != null ? default_value : PlayerPrefs.GetString(key, default_value);
	}

	// A queued value, else one kept in the device's own file.
	private static bool find(string key, out object value)
	{
		read_device_file();
		return s_queue.TryGetValue(key, out value) || s_device_values.TryGetValue(key, out value);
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
		read_device_file();
		foreach (KeyValuePair<string, object> entry in s_queue)
		{
			if (s_device_file != null)
			{
				s_device_values[entry.Key] = entry.Value;
			}
			else if (entry.Value is int)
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
		if (s_device_file != null)
		{
			File.WriteAllText(s_device_file, JsonSerializer.Serialize(s_device_values));
		}
		else
		{
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// A device whose model is listed keeps the values in a save file of its own under
	/// persistentDataPath instead of the shared PlayerPrefs file.
	/// </summary>
	public static void CheckSaveCorruption(string[] device_names)
	{
		read_device_file();
		if (System.Array.IndexOf(device_names, SystemInfo.deviceModel) >= 0)
		{
			s_device_file = Path.Combine(Application.persistentDataPath, SystemInfo.deviceModel + ".save");
		}
	}

	/// <summary>
	/// At the first use of the store, the device's own file that an earlier launch's check chose is
	/// read back, so that reads made before this launch's check see its values too.
	/// </summary>
	private static void read_device_file()
	{
		if (s_device_file_read)
		{
			return;
		}
		s_device_file_read = true;
		string path = Path.Combine(Application.persistentDataPath, SystemInfo.deviceModel + ".save");
		if (File.Exists(path))
		{
			s_device_file = path;
			foreach (KeyValuePair<string, JsonElement> entry in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)))
			{
				// Numbers come back as ints where they are whole; GetFloat takes either.
				int number;
				s_device_values[entry.Key] = entry.Value.ValueKind == JsonValueKind.String ? entry.Value.GetString() : entry.Value.TryGetInt32(out number) ? number : (object)entry.Value.GetSingle();
			}
		}
	}

	/// <summary>
	/// A store without the marker is new or was wiped: it is reported and marked.
	/// </summary>
	public static void CheckDataCleared()
	{
		if (GetInt(DATA_MARKER_KEY, 0) == 0)
		{
			Debug.Log("SaveSystem: no earlier save data (first run or data cleared)");
			SetInt(DATA_MARKER_KEY, 1);
		}
	}
}
