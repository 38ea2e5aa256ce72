/*
 * Adds to the base peg an inspector flag, true by default, that marks it as a default board peg.
 */
using UnityEngine;

public class PeggleArrangement : PeggleBase
{
    [SerializeField]
    bool m_default_board_peggle = true;

    public bool is_default_board_peggle()
    {
        return m_default_board_peggle;
    }

    public void set_default_board_peggle(bool is_default)
    {
        m_default_board_peggle = is_default;
    }
}
