public static class MathHelper
{
	/// <summary>
	/// min <= value < max: callers pass an array length as max.
	/// </summary>
	public static bool within(int value, int min, int max)
	{
		return value >= min && value < max;
	}

	public static int hours_to_seconds(int hours)
	{
		return hours * 3600;
	}
}
