/*
 * Shows a timed help text box next to its button. init caches the button, text mesh and
 * ForceDeactivate, and enables showing only if all three are found. showHelp positions and
 * activates the box and starts a timer that hides it; hideHelp stops the timer early.
 */
using UnityEngine;
using System.Collections;

public class ShopHelp : MonoBehaviour
{
    [SerializeField] private GameObject m_text_box = null;
    [SerializeField] private string m_help_text = string.Empty;
    [SerializeField] private float m_time_to_live = 2.0f;
    [SerializeField] private Vector3 m_offset = new Vector3(0.0f, 0.075f, 0.0f);
    private UIButton m_help_button;
    private TextMesh m_textMesh;
    private ForceDeactivate m_forceDeactivate;
    private bool m_canShow = false;
    private bool m_showing = false;

    public void init()
    {
        m_help_button = gameObject.GetComponent<UIButton>();
        if (!m_help_button || !m_text_box)
        {
            return;
        }

        m_textMesh = m_text_box.GetComponent<TextMesh>();
        m_forceDeactivate = m_text_box.GetComponent<ForceDeactivate>();

        if (!m_textMesh || !m_forceDeactivate)
        {
            return;
        }

        // stay_disabled is set to true on every hide path and cleared before each activation.
        m_forceDeactivate.stay_disabled = true;
        m_forceDeactivate.gameObject.SetActive(false);

        m_canShow = true;
    }

    public void showHelp()
    {
        if (m_canShow)
        {
            m_textMesh.text = m_help_text;
            // The world position overrides the copied local one, so the box lands on the button
            // before m_offset is added locally.
            m_text_box.transform.localPosition = gameObject.transform.localPosition;
            m_text_box.transform.position = gameObject.transform.position;
            m_text_box.transform.localPosition += m_offset;
            m_forceDeactivate.stay_disabled = false;
            m_forceDeactivate.gameObject.SetActive(true);

            // m_showing turns true only inside the coroutine, so hideHelp acts only while a timer
            // is pending.
            StartCoroutine(waitToDie());
        }
    }

    public void hideHelp()
    {
        if (m_showing)
        {
            // Stops every coroutine on this component, not just the timer.
            StopAllCoroutines();
            m_showing = false;
            m_forceDeactivate.stay_disabled = true;
            m_forceDeactivate.gameObject.SetActive(false);
        }
    }

    private IEnumerator waitToDie()
    {
        m_showing = true;
        yield return new WaitForSeconds(m_time_to_live);
        m_showing = false;
        m_forceDeactivate.stay_disabled = true;
        m_forceDeactivate.gameObject.SetActive(false);
    }

    public UIButton get_shop_help_button()
    {
        return m_help_button;    
    }
}
