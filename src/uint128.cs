using UnityEngine;
using System;
/// <summary>
/// Fixed set of 128 flags stored as four 32-bit words; valid indexes are 0 to 127.
/// </summary>
[System.Serializable]
public class uint128
{
	public uint[] value_array = new uint[4];

	// to set a flag at a specific index
	// array size is 128 bits
	public void set_index(int index, bool on_off)
	{
		// Index 37 maps to word 1, bit 5.
		int array_index = index / 32;
		int array_bit_index = index - (array_index * 32);
		
		if (on_off == true)
		{
			value_array[array_index] |= ((uint)1 << (array_bit_index & 31));
		}
		else
		{
			value_array[array_index] &= ~((uint)1 << (array_bit_index & 31));
		}
	}

	// to check if a flag is there at a specific index
	// array size is 128 bits
	public bool get_index(int index)
	{
		int array_index = index / 32;
		int array_bit_index = index - (array_index * 32);
		// A higher index or a negative one is out of range for the array and throws.
		return (((uint)(value_array[array_index] & (1 << array_bit_index)) != 0) == true);
	}
}
