/// <summary>
/// True only for a non-null array with index inside its bounds.
/// </summary>
public static class GameHelper
{
	public static bool is_index_valid<T>(T[] array, int index)
	{
		return array != null && index >= 0 && index < array.Length;
	}
}
