// Stands in for the app-info plug-in that reads the build's version and revision (the values
// src/VersionInfo.cs records for this build).
public class AppInfo
{
	public static AppInfo Instance { get; } = new AppInfo();

	public readonly string Version = "2.04";

	public readonly string Revision = "10244";
}
