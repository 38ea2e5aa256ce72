/*
 * Serializes any object to a JSON string with System.Text.Json.
 */
using System.Text.Json;

public static class MiniJsonExtensions
{
	public static string to_json(object value)
	{
		return JsonSerializer.Serialize(value);
	}
}
