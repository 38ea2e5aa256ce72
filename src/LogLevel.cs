/// <summary>
/// How much the game logs: a level lets its own messages and the more serious ones through.
/// </summary>
public enum LogLevel
{
	Verbose,
	Warning,
	Error
}
