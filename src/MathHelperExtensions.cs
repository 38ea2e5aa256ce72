/*
 * Treats two floats as equal when they differ by under 0.00001.
 */
using System;

public static class MathHelperExtensions
{
	public static bool ApproxEqual(float a, float b)
	{
		return Math.Abs(a - b) < 0.00001f;
	}
}
