/*
 * Keeps a vertical stack of TimerItem instances under one parent and forwards its own update to
 * each of them. A title that already exists reuses that item instead of making a new one. New
 * items are placed below the rest and slide in. When an item reports it is finished, the items
 * below it move up one slot and it is removed and destroyed. Hiding affects current items and ones
 * created later.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimerSystem : MonoBehaviour
{
    #region Members
    [SerializeField]
    private TimerItem m_timer_prefab = null;
    [SerializeField]
    private Transform m_timer_position = null;
    private bool m_hidden = false;
    [SerializeField]
    private Vector3 m_slide_direction = Vector3.left;
    [SerializeField]
    private float m_slide_distance = 3.5f;
    [SerializeField]
    private float m_timer_spacing = 1.0f;
    private List<TimerItem> m_timer_items = new List<TimerItem>();
    #endregion

    #region Public Methods
    public void init()
    {
    }

    public void update()
    {
        for (int index = 0; index < m_timer_items.Count; ++index )
        {
            m_timer_items[index].update();
        }
    }

    public TimerItem add_timer(float timer_time, string title)
    {
        // A fixed-time request with a matching title adds its time to the existing item, which
        // also pulls back one that is sliding out.
        foreach (TimerItem item in m_timer_items)
        {
            if (item.name == title)
            {
                item.add_time(timer_time);
                return item;
            }
        }

        if (m_timer_prefab)
        {
            TimerItem new_timer = init_timer();
            new_timer.init_float(timer_time, title);
            return new_timer;
        }

        return null;
    }

    public TimerItem add_timer(GameBase.GetFloatDelegate time_delegate, string title)
    {
        foreach (TimerItem item in m_timer_items)
        {
            // A delegate timer is reused only when it is not sliding out; otherwise a fresh item
            // is made beside the leaving one.
            if (item.name == title && !item.is_sliding_out())
            {
                return item;
            }
        }

        if (m_timer_prefab)
        {
            TimerItem new_timer = init_timer();
            new_timer.init_delegate(time_delegate, title);
            return new_timer;
        }

        return null;
    }

    private TimerItem init_timer()
    {
        TimerItem new_timer = Instantiate(m_timer_prefab) as TimerItem;
        new_timer.transform.parent = m_timer_position;
        // The slot is the item count times the spacing, downward: with spacing 1 and two items
        // present, the new one sits at y = -2.
        new_timer.transform.localPosition = -Vector3.up * m_timer_items.Count * m_timer_spacing;
        // The target starts at the placed position, so the slide_in below is its only offset.
        new_timer.set_target_position(-Vector3.up * m_timer_items.Count * m_timer_spacing);
        new_timer.transform.localRotation = Quaternion.identity;
        new_timer.transform.localScale = Vector3.one;

        if (m_hidden)
        {
            UnityHelper.set_renderer_recursively(new_timer.transform, false);
        }

        new_timer.set_slide_direction(m_slide_direction);
        new_timer.set_slide_distance(m_slide_distance);
        new_timer.set_spacing(m_timer_spacing);
        new_timer.add_timer_completed_delegate(this.timer_finished);

        m_timer_items.Add(new_timer);

        new_timer.slide_in();

        return new_timer;
    }

    private void timer_finished(TimerItem timer)
    {
        int index_of_timer = m_timer_items.IndexOf(timer);

        // Only items after the finished one move up, closing the gap; items above keep their
        // slots.
        for (int index = index_of_timer + 1; index < m_timer_items.Count; ++index )
        {
            m_timer_items[index].slide_up();
        }

        m_timer_items.Remove(timer);

        Destroy(timer.gameObject);
    }

    public void hide_timers(bool hidden)
    {
        m_hidden = hidden;

        foreach (TimerItem timer in m_timer_items)
        {
            UnityHelper.set_renderer_recursively(timer.transform, !hidden);
        }
    }

    public void hide_timers()
    {
        hide_timers(true);
    }

    public void show_timers()
    {
        hide_timers(false);
    }

    #endregion
}
