/*
 * Spawns copies of particle prefabs at this object's position, either kept attached or left in
 * place. Looped copies are tracked so they can later be stopped by prefab name. It can also switch
 * the first trail renderer in its hierarchy on or off. Each public play method is a fixed pairing
 * of the parented and looped flags passed to play_particles.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationActions : MonoBehaviour
{
    List<ParticleSystem> m_looped_particle_system_list = new List<ParticleSystem>();

    /// <summary>
    /// Objects without a ParticleSystem are ignored. The copy is first parented here so that
    /// zeroing its local position puts it exactly on this transform. If it is not meant to stay
    /// parented, it is then detached: it keeps that world position but no longer follows.
    /// </summary>
    void play_particles(GameObject game_object, bool parented, bool looped)
    {
        if (game_object != null)
        {
            if (game_object.GetComponent<ParticleSystem>() != null)
            {
                GameObject particle = GameObject.Instantiate(game_object) as GameObject;
                if (looped)
                {
                    m_looped_particle_system_list.Add(particle.GetComponent<ParticleSystem>());
                }
                particle.transform.parent = this.transform;
                particle.transform.localPosition = Vector3.zero;
                if (!parented)
                {
                    particle.transform.parent = null;
                }
                particle.GetComponent<ParticleSystem>().Play();
            }
        }
    }

    public void play_particle_system(GameObject game_object)
    {
        play_particles(game_object, false, false);
    }
    public void play_particle_system_parented(GameObject game_object)
    {
        play_particles(game_object, true, false);
    }

    public void play_particle_system_looped(GameObject game_object)
    {
        play_particles(game_object, false, true);
    }

    public void play_particle_system_parented_looped(GameObject game_object)
    {
        play_particles(game_object, true, true);
    }

    /// <summary>
    /// Matches by name because Unity gives instantiated copies a (Clone) suffix; a prefab named
    /// Sparks yields Sparks(Clone). Matching copies are destroyed and dropped from the looped list.
    /// </summary>
    public void stop_particle_system_looped(GameObject game_object)
    {
        // have to find specific particle system
        for (int i = 0; i < m_looped_particle_system_list.Count; ++i)
        {
            if (m_looped_particle_system_list[i].gameObject.name == game_object.name + "(Clone)")
            {
                GameObject.Destroy(m_looped_particle_system_list[i].gameObject);
                m_looped_particle_system_list.Remove(m_looped_particle_system_list[i]);
            }
        }
    }

    public void enable_trail()
    {
        // GetComponentInChildren also checks this object itself, and only the first trail found is
        // affected.
        TrailRenderer trail = GetComponentInChildren<TrailRenderer>();
        if (trail != null)
        {
            trail.enabled = true;
        }
    }

    public void disable_trail()
    {
        TrailRenderer trail = GetComponentInChildren<TrailRenderer>();
        if (trail != null)
        {
            trail.enabled = false;
        }
    }
}
