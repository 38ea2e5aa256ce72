/*
 * Runs one on-screen countdown shown as mm:ss. Its time either drops by in-game delta time or is
 * read on each tick from a delegate. Nothing advances it unless an owner calls update every frame.
 * The item eases toward a target position that the slide calls shift. When time runs out it slides
 * out and, once near that spot, reports itself through the completed delegate; add_time can bring
 * it back in.
 */
using UnityEngine;

public class TimerItem : MonoBehaviour
{
    #region Members
    [SerializeField]
    private TextMesh m_name_text_mesh = null;
    [SerializeField]
    private TextMesh m_timer_text_mesh = null;

    /// <summary>
    /// Remaining seconds, shared with subclasses. Without a delegate it keeps dropping below zero
    /// after the timer runs out.
    /// </summary>
    protected float m_lifetime = 0.0f;
    private GameBase.GetFloatDelegate m_get_time_delegate = null;
    private System.Action<TimerItem> m_timer_completed_delegate = null;
    private float m_slide_distance = 0.0f;
    private float m_spacing = 0.0f;
    private bool m_sliding_out = false;
    private Vector3 m_slide_direction = Vector3.zero;
    private Vector3 m_target_position = Vector3.zero;
    /// <summary>
    /// The fraction of the remaining distance covered per update by Lerp, so motion slows near the
    /// target and depends on how often update is called.
    /// </summary>
    private float m_slide_speed = 0.05f;

    #endregion

    #region Public Methods
    public void init_float(float lifetime, string title)
    {
        if (m_name_text_mesh)
        {
            // The GameObject name is set only when a name mesh exists; TimerSystem finds timers by
            // comparing this name with a title.
            name = title;
            m_name_text_mesh.text = title;
        }

        m_lifetime = lifetime;

        if (m_timer_text_mesh)
        {
            // For example, 125.4 seconds rounds to 125, which gives 2 minutes and 5 seconds, shown
            // as 02:05.
            int lifetime_seconds = Mathf.RoundToInt(m_lifetime);
            int lifetime_minutes = lifetime_seconds / 60;
            lifetime_seconds = lifetime_seconds % 60;

            m_timer_text_mesh.text = string.Empty + lifetime_minutes.ToString("00") + ":" + lifetime_seconds.ToString("00");
        }

        do_init_logic();
    }

    public void init_delegate(GameBase.GetFloatDelegate time_delegate, string title)
    {
        if (m_name_text_mesh)
        {
            name = title;
            m_name_text_mesh.text = title;
        }

        m_get_time_delegate = time_delegate;

        if (time_delegate != null)
        {
            // Read once here so the first display is right before update runs; with no delegate
            // the lifetime keeps its previous value.
            m_lifetime = time_delegate();
        }

        if (m_timer_text_mesh)
        {
            int lifetime_seconds = Mathf.RoundToInt(m_lifetime);
            int lifetime_minutes = lifetime_seconds / 60;
            lifetime_seconds = lifetime_seconds % 60;

            m_timer_text_mesh.text = string.Empty + lifetime_minutes.ToString("00") + ":" + lifetime_seconds.ToString("00");
        }

        do_init_logic();
    }

    public virtual void do_init_logic()
    {

    }

    public virtual void update()
    {
        if (m_get_time_delegate == null)
        {
            m_lifetime -= GameBase.get_in_game_delta_time();
        }
        else
        {
            m_lifetime = m_get_time_delegate();
        }

        if (m_timer_text_mesh)
        {
            int lifetime_seconds = Mathf.RoundToInt(m_lifetime);
            int lifetime_minutes = lifetime_seconds / 60;
            lifetime_seconds = lifetime_seconds % 60;

            m_timer_text_mesh.text = string.Empty + lifetime_minutes.ToString("00") + ":" + lifetime_seconds.ToString("00");
        }

        transform.localPosition = Vector3.Lerp(transform.localPosition, m_target_position, m_slide_speed);

        if (m_sliding_out)
        {
            // Within 0.25 units of the slid-out target, the completed delegate is invoked on each
            // update that finds it there.
            if (Vector3.Distance(transform.localPosition, m_target_position) <= 0.25f)
            {
                if (m_timer_completed_delegate != null)
                {
                    m_timer_completed_delegate(this);
                }
            }
        }

        if (m_lifetime <= 0)
        {
            // The flag makes slide_out apply once, so the target doesn't move further on every
            // frame after time reaches zero.
            if (!m_sliding_out)
            {
                m_sliding_out = true;
                slide_out();
            }
        }
    }

    public void add_time(float time)
    {
        m_lifetime += time;

        // Adding time to an item that is sliding out cancels the exit by moving the target back by
        // the same offset.
        if (m_sliding_out)
        {
            m_sliding_out = false;
            slide_in();
        }
    }

    public bool is_sliding_out()
    {
        return m_sliding_out;
    }

    public void slide_in()
    {
        // slide_in and slide_out shift the target by equal and opposite amounts, so one of each
        // returns it to where it started.
        m_target_position += (m_slide_direction * m_slide_distance);
    }

    public void slide_out()
    {
        m_target_position -= (m_slide_direction * m_slide_distance);
    }

    public void slide_up()
    {
        m_target_position.y += m_spacing;
    }

    public void slide_down()
    {
        m_target_position.y -= m_spacing;
    }
    #endregion

    #region Get_Set
    public void set_slide_direction(Vector3 direction)
    {
        m_slide_direction = direction;
    }

    public void set_slide_distance(float distance)
    {
        m_slide_distance = distance;
    }

    public void set_spacing(float spacing)
    {
        m_spacing = spacing;
    }

    public void set_target_position(Vector3 target_position)
    {
        m_target_position = target_position;
    }

    public void add_timer_completed_delegate(System.Action<TimerItem> timer_finished)
    {
        m_timer_completed_delegate += timer_finished;
    }

    public void remove_timer_completed_delegate(System.Action<TimerItem> timer_finished)
    {
        m_timer_completed_delegate -= timer_finished;
    }

    #endregion
}
