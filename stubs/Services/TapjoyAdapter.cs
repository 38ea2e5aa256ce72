// Stands in for the Tapjoy offer-wall SDK adapter and its table of action ids. There is no Tapjoy
// server to tell that an action was completed.
public enum ValidAppIDs
{
	TAPJOY_BATTLE_FOR_UKUMI
}

public static class AppIDs
{
	public static string get_string_id(ValidAppIDs app_id)
	{
		return app_id.ToString();
	}
}

public static class TapjoyAdapter
{
	public static void action_complete(string action_id)
	{
	}
}
