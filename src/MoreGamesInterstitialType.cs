/// <summary>
/// Holds a single writable static string, MainScreen, which starts out empty.
/// </summary>
public class MoreGamesInterstitialType
{
	public static string MainScreen = string.Empty;
}
