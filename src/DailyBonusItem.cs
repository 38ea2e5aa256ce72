using UnityEngine;

/// <summary>
/// Serializable so that entries can be edited as inspector data inside a manager's list.
/// </summary>
[System.Serializable]
public class DailyBonusItem
{
    [SerializeField] private int m_amount;
    [SerializeField] private DailyBonusManager.DailyBonusType m_bonus_type;

    /// <summary>
    /// Returns the contents of m_amount
    /// </summary>
    /// <returns>The value of m_amount</returns>
    public int get_amount()
    {
        return m_amount;
    }

    /// <summary>
    /// Returns the contents of m_bonus_type
    /// </summary>
    /// <returns>The value of m_bonus_type</returns>
    public DailyBonusManager.DailyBonusType get_bonus_type()
    {
        return m_bonus_type;
    }
}
