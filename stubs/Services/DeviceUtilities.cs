// Stands in for the native-utilities plug-in: the device's advertiser id, the debug copy of the
// app's files to external storage, and the store's version check (no store here: it fails).
using System;
using System.IO;
using UnityEngine;

public class VersionDetails
{
	public string Version;
}

public static class DeviceUtilities
{
	private static readonly string s_advertiser_id = Guid.NewGuid().ToString();

	// The id is at hand from the start, so each listener hears it as it subscribes.
	public static event Action<string> OnAdvertiserIDObtained
	{
		add
		{
			value(s_advertiser_id);
		}
		remove
		{
		}
	}

	// External storage is a folder beside the app's own data folder.
	public static void copy_internal_files_to_external_storage(Action<string> on_success, Action<string> on_failure)
	{
		string destination = Application.persistentDataPath.TrimEnd('/', '\\') + "_external";
		Directory.CreateDirectory(destination);
		foreach (string file in Directory.GetFiles(Application.persistentDataPath))
		{
			File.Copy(file, Path.Combine(destination, Path.GetFileName(file)), true);
		}
		on_success?.Invoke(destination);
	}
}

public static class MarketUtilities
{
	public static bool use_native_update_dialog;

	public static string ignored_version;

	public static void perform_update_check()
	{
		NativeUtilitiesCallbackManager.raise_version_check_failed("No store to check the version with");
	}
}

public static class NativeUtilitiesCallbackManager
{
	public static event Action<VersionDetails> OnVersionCheckNewVersionAvailable;
	public static event Action OnVersionCheckNoNewVersion;
	public static event Action<string> OnVersionCheckFailed;
	public static event Action<string> OnVersionCheckUserAttemptedDownload;
	public static event Action<string> OnVersionCheckUserRequestedReminder;
	public static event Action<string> OnVersionCheckUserIgnoredUpdate;

	internal static void raise_version_check_failed(string error)
	{
		OnVersionCheckFailed?.Invoke(error);
	}
}
