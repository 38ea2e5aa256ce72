/*
 * Adds an animated clock to the timer. Whenever the remaining time has dropped since the last
 * update, the two hands rotate around the clock face. At or below a set number of seconds, a
 * warning background shows, the face animates and the hands turn forty times faster. While time
 * holds steady or rises, the clock stays still.
 */
using UnityEngine;

public class TimerItemPaplinko : TimerItem 
{
    #region Members
    [SerializeField]
    private PackedSprite m_clock_face = null;
    [SerializeField]
    private PackedSprite m_time_out_background = null;
    [SerializeField]
    private PackedSprite m_large_hand = null;    
    [SerializeField]
    private PackedSprite m_small_hand = null;
    /// <summary>
    /// The threshold is compared after rounding: with 5, a timer at 5.4 seconds counts as expiring
    /// and one at 5.6 does not.
    /// </summary>
    [SerializeField]
    private int m_expiring_time = 5;

    private float m_last_lifetime = 0.0f;
    #endregion

    #region Public Methods
    public override void do_init_logic() 
    {
        if (m_clock_face != null)
        {
            m_clock_face.RevertToStatic();
        }

        if (m_time_out_background != null)
        {
            m_time_out_background.gameObject.SetActive(false);
        }

        // Seeded so the first update compares against the starting time rather than zero.
        m_last_lifetime = m_lifetime;
    }
    
    public override void update()
    {
        base.update();

        if ( m_lifetime < m_last_lifetime )
        {
            if (Mathf.RoundToInt(m_lifetime) <= m_expiring_time)
            {
                m_time_out_background.gameObject.SetActive(true);
                m_clock_face.DoAnim(0);
                //Note: hands are considered heavier to rotate since they carry a lot of weight
                //Therefore they are rotated at a slower pace
                m_small_hand.gameObject.transform.RotateAround( m_clock_face.transform.position, new Vector3(0, 0, 1), (-90.0f / 60.0f) * Time.deltaTime * 40.0f );
                // The large hand turns four times as fast as the small one. At normal speed that
                // is 6 versus 1.5 degrees per second, in the negative direction about the z axis.
                m_large_hand.gameObject.transform.RotateAround( m_clock_face.transform.position, new Vector3(0, 0, 1), (-360.0f / 60.0f) * Time.deltaTime * 40.0f );
            }
            else
            {
                m_time_out_background.gameObject.SetActive(false);
                m_clock_face.RevertToStatic();
                //Note: hands are considered heavier to rotate since they carry a lot of weight
                m_small_hand.gameObject.transform.RotateAround( m_clock_face.transform.position, new Vector3(0, 0, 1), (-90.0f / 60.0f) * Time.deltaTime );
                m_large_hand.gameObject.transform.RotateAround( m_clock_face.transform.position, new Vector3(0, 0, 1), (-360.0f / 60.0f) * Time.deltaTime );
            }
        }

        m_last_lifetime = m_lifetime;
    }

    #endregion

}
