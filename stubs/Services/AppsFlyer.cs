// Stands in for the AppsFlyer install-attribution SDK; there is no server to report the install to.
public static class AppsFlyer
{
	public static void initialize(string user_id)
	{
	}
}
