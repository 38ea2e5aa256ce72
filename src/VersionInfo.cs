using UnityEngine;

public class VersionInfo
{
	/// <summary>
	/// Version string shown to or compared by other code.
	/// </summary>
	public const string VERSION_NUMBER = "2.04";
	//update build (commit) number before making new build version
	public const string COMMIT_NUMBER = "10244";
}
