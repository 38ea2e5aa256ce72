/*
 * Animates a row of dots while the background renderer is enabled. At each interval one more dot
 * turns on. After all the dots are shown, the next tick hides them all and the cycle restarts.
 */
using UnityEngine;

public class TutorialAnimationPaplinko : MonoBehaviour 
{
    #region Members
    [SerializeField]
    private GameObject m_background = null;
    private int m_number_of_dots = 0;
    private float m_animating_dots_time = 0.0f;
    [SerializeField]
    private GameObject[] m_animating_dots = new GameObject[2];
    [SerializeField]
    private float m_animating_dots_delta_time = 1.0f;
    #endregion

    private void Start()
    {
        m_animating_dots_time = m_animating_dots_delta_time;
        reset_dots();
    }

    private void Update()
    {
        // Expects the background to have a Renderer; the countdown pauses whenever that renderer
        // is disabled.
        if (m_background && m_background.GetComponent<Renderer>().enabled)
        {
            m_animating_dots_time -= Time.deltaTime;

            if (m_animating_dots_time < 0.0f)
            {
                m_animating_dots_time = m_animating_dots_delta_time;
                m_number_of_dots++;

                // With two dots the count goes 1, 2, then 3 exceeds the length, so a blank step
                // follows showing both and counting restarts from zero.
                if (m_number_of_dots > m_animating_dots.Length)
                {
                    m_number_of_dots = 0;
                    reset_dots();
                }
                else
                {
                    for (int index = 0; index < m_number_of_dots; ++index)
                    {
                        if (m_animating_dots[index] && m_animating_dots[index].GetComponent<Renderer>())
                        {
                            m_animating_dots[index].GetComponent<Renderer>().enabled = true;
                        }
                    }
                }
            }
        }
    }

    #region Helper Methods
    public void reset_dots()
    {
        foreach (GameObject dot in m_animating_dots)
        {
            if (dot && dot.GetComponent<Renderer>())
            {
                dot.GetComponent<Renderer>().enabled = false;
            }
        }
    }
    #endregion
}
