/*
 * Static helpers that toggle renderers or set layers over a whole transform hierarchy, save and
 * load a BitArray one bool per bit through SaveSystem, and strip whitespace or underscores from
 * strings.
 */
using System.Collections;
using System.Text;
using UnityEngine;

public static class UnityHelper
{
	public static void set_renderer_recursively(Transform target, bool enabled)
	{
		Renderer renderer = target.GetComponent<Renderer>();
		if (renderer != null)
		{
			renderer.enabled = enabled;
		}
		// A foreach over a Transform visits direct children only; the recursion reaches deeper
		// levels.
		foreach (Transform child in target)
		{
			set_renderer_recursively(child, enabled);
		}
	}

	public static void set_layer_recursively(GameObject target, int layer)
	{
		target.layer = layer;
		foreach (Transform child in target.transform)
		{
			set_layer_recursively(child.gameObject, layer);
		}
	}

	/// <summary>
	/// One bool per bit, under the prefix and the bit's index.
	/// </summary>
	public static void save_bitarray_with_prefix(string prefix, BitArray bits)
	{
		for (int i = 0; i < bits.Length; ++i)
		{
			// Keys are the prefix plus the decimal index; for example, prefix "lvl" and bit 3 give
			// "lvl3". SetBool only queues the value until SaveSystem.force_save_queue runs.
			SaveSystem.SetBool(prefix + i, bits[i]);
		}
	}

	/// <summary>
	/// Exactly count bits; a bit never saved reads false.
	/// </summary>
	public static BitArray load_bitarray_with_prefix(string prefix, int count)
	{
		BitArray bits = new BitArray(count);
		for (int i = 0; i < count; ++i)
		{
			bits[i] = SaveSystem.GetBool(prefix + i, false);
		}
		return bits;
	}

	public static string remove_whitespace(this string text)
	{
		// The input length is an upper bound on the output, so the builder never grows.
		StringBuilder result = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (!char.IsWhiteSpace(c))
			{
				result.Append(c);
			}
		}
		return result.ToString();
	}

	public static string remove_underscores(this string text)
	{
		return text.Replace("_", string.Empty);
	}
}
