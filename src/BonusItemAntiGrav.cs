/*
 * Turns off gravity for a time, using a static timer shared by all instances. An activation while
 * the timer runs adds its duration and destroys the new object, so the running instance lasts
 * longer: 4 s left plus 10 gives 14 s. Otherwise the item hides itself, stores and zeroes gravity,
 * hooks ball spawns to push each new ball by m_tap_spawn_force, and counts down each frame until
 * it restores gravity and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class BonusItemAntiGrav : BonusItem
{
    [SerializeField]
    private float m_anti_grav_duration = 10.0f;

    static float s_anti_grav_timer = 0;

    [SerializeField]
    private Vector3 m_tap_spawn_force;


    /// <summary>
    /// Holds gravity as it was before zeroing, so that it can be put back when the timer ends.
    /// </summary>
    Vector3 m_original_gravity = new Vector3();

    protected override void activate_bonus_logic()
    {
        //set up, start timer, start effect, start coroutine
        if (s_anti_grav_timer > 0)
        {
            s_anti_grav_timer += m_anti_grav_duration;
                        
            GameObject.Destroy(this.gameObject);
        }
        else
        {
            m_bonus_active = true;

            GetComponent<Renderer>().enabled = false;

            foreach ( Transform child in transform )
            {
                if( child != null )
                {
                    child.gameObject.SetActive(false);
                }
            }

            set_gravity(false);

            s_anti_grav_timer = m_anti_grav_duration;
            StartCoroutine(active_bonus_coroutine());
        }
    }

    protected override IEnumerator active_bonus_coroutine()
    {
        while (m_bonus_active)
        {
            s_anti_grav_timer -= Time.deltaTime;

            if (s_anti_grav_timer <= 0)
            {
                m_bonus_active = false;

                set_gravity(true);

                GameObject.Destroy(this.gameObject);
            }

            yield return new WaitForEndOfFrame();
        }
    }

    private void set_gravity(bool enabled)
    {
        if (enabled)
        {
            Physics.gravity = m_original_gravity;
        }
        else
        {
            // Stored before zeroing; otherwise the restore would put back zero gravity.
            m_original_gravity = Physics.gravity;
            Physics.gravity = new Vector3(0, 0, 0);
        }

        if (SpawnerPaplinko.get_instance_paplinko() != null)
        {
            if (enabled)
            {
                SpawnerPaplinko.get_instance_paplinko().unregister_delegate_consumable_spawned(add_tap_spawn_force);
            }
            else
            {
                SpawnerPaplinko.get_instance_paplinko().register_delegate_consumable_spawned(add_tap_spawn_force);
            }
        }
    }

    private void add_tap_spawn_force(PaplinkoBallBase paplinko_ball)
    {
        paplinko_ball.gameObject.GetComponent<Rigidbody>().AddForce(m_tap_spawn_force);
    }
}
