/// <summary>
/// Holds the log level that TSDebug follows; Main sets it from the build type.
/// </summary>
public static class DebugManager
{
	public static LogLevel LogLevel = LogLevel.Verbose;
}
