/*
 * Bonus carrying a serialized list of typed float values, read by position or by type, with 1.0
 * returned when nothing matches.
 */
using UnityEngine;

public class BonusItemWithFloatModifier : BonusItem 
{
	public enum BonusFloatModifierTypes
	{
		BFM_STRONG_ARM_MULTIPLIER = 0,
		BFM_BONUS_DURATION,
		BFM_TRACTOR_STARTING_ACCURACY,

		BFM_SIZE
	}

	[System.Serializable]
	private class FloatModifier
	{
		public BonusFloatModifierTypes m_type;
		public float m_modifier = 1.0f;
	}

	[SerializeField] private FloatModifier[] m_float_modifiers = new FloatModifier[1];

	public float get_first_float()
	{
		if (m_float_modifiers.Length > 0)
		{
			return m_float_modifiers[0].m_modifier;
		}
		return 1.0f;
	}

	public float get_float_by_index(int index)
	{
		// An index past the end yields 1.0 instead of throwing.
		if (m_float_modifiers.Length > index)
		{
			return m_float_modifiers[index].m_modifier;
		}
		return 1.0f;
	}

	public float get_float_by_type(BonusFloatModifierTypes float_modifier_type)
	{
		// Scans in order, so with duplicate types the first entry wins.
		foreach(FloatModifier float_modifier in m_float_modifiers)
		{
			if (float_modifier.m_type == float_modifier_type)
			{
				return float_modifier.m_modifier;
            }
		}
		return 1.0f;
	}
}
