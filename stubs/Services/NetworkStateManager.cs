// Stands in for the device's network-state plug-in. isConnected is a setting (default true) that
// the host and tests may change.
public static class NetworkStateManager
{
	public static bool isConnected = true;
}
