/*
 * Keeps pools of particle-system objects keyed by prefab name, so effects are reused instead of
 * created on each play. Callers get a system by prefab through get_particle_system or one of the
 * play_one_shot_effect overloads. If no pool exists for that prefab, one is made on demand; init
 * can build pools ahead of time from the serialized list. One-shot effects are placed, started and
 * tracked, and Update returns each one to its pool once it has finished. The static wrappers
 * forward to the instance stored in Awake and do nothing when there is none.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleSystemManager : MonoBehaviour
{
    [System.Serializable]
    private class ParticleWithCount
    {
        public GameObject particle_system_prefab;
        public int num_to_create;
    }

    /// <summary>
    /// Each Awake overwrites this, so the last manager to wake becomes the instance; it stays null
    /// until one does.
    /// </summary>
    private static ParticleSystemManager s_instance = null;
    public static ParticleSystemManager get_instance()
    {
        return s_instance;
    }
    public void Awake()
    {
        s_instance = this;
    }

    [SerializeField]
    private GameObject m_particle_pool_parent;

    [SerializeField]
    private GameObject m_one_shot_particle_parent;

    [SerializeField]
    private ParticleWithCount[] m_particles_to_init_on_start;

    private Dictionary<string, GameObjectPool> m_particle_pools = new Dictionary<string, GameObjectPool>();
    private List<ParticleSystem> m_active_particle_systems = new List<ParticleSystem>();

    /// <summary>
    /// Nothing here calls init, so other code must. A missing parent only logs a warning, but
    /// creating a pool reads m_particle_pool_parent.transform, so that parent must be assigned
    /// before any pool is made.
    /// </summary>
    public void init()
    {
        if(m_particle_pool_parent == null)
        {
            TSDebug.LogWarning("No particle pool parent");
        }

        if(m_one_shot_particle_parent == null)
        {
            TSDebug.LogWarning("No one shot particle parent");
        }

        // Null entries are skipped; an entry with a null prefab reaches create_particle_pool,
        // which ignores it.
        for(int i = 0; i < m_particles_to_init_on_start.Length; ++i)
        {
            if(m_particles_to_init_on_start[i] != null)
            {
                create_particle_pool(m_particles_to_init_on_start[i].particle_system_prefab, m_particles_to_init_on_start[i].num_to_create);
            }
        }
    }

    /// <summary>
    /// Each shorter overload fills in a zero local position, identity rotation and unit scale where
    /// they are not given. It passes remove_from_parent as true unless the caller supplies it.
    /// </summary>
    public void play_one_shot_effect(GameObject particle_prefab, Transform parent)
    {
        play_one_shot_effect(particle_prefab, Vector3.zero, Quaternion.identity, Vector3.one, parent);
    }

    public void play_one_shot_effect(GameObject particle_prefab, Vector3 position, Transform parent)
    {
        play_one_shot_effect(particle_prefab, position, Quaternion.identity, Vector3.one, parent, true);
    }

    public void play_one_shot_effect(GameObject particle_prefab, Vector3 position, Transform parent, bool remove_from_parent)
    {
        play_one_shot_effect(particle_prefab, position, Quaternion.identity, Vector3.one, parent, remove_from_parent);
    }

    public void play_one_shot_effect(GameObject particle_prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent)
    {
        play_one_shot_effect(particle_prefab, position, rotation, scale, parent, true);
    }

    public void play_one_shot_effect(GameObject particle_prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent, bool remove_from_parent)
    {
        ParticleSystem ps = get_particle_system(particle_prefab);
        // Parenting first makes the local position, rotation and scale below relative to the given
        // parent.
        ps.transform.parent = parent;
        ps.transform.localPosition = position;
        ps.transform.localRotation = rotation;
        ps.transform.localScale = scale;

        // Unity's parent setter keeps the world pose by default. The effect therefore stays where
        // it was placed relative to parent but no longer follows that parent after the move.
        if(remove_from_parent)
        {
            ps.transform.parent = m_one_shot_particle_parent.transform;
        }

        // Play(true) also starts child systems; a system that is already playing keeps running
        // instead of restarting.
        if(!ps.isPlaying)
        {
            ps.Play(true);
        }

        // Every system played here is tracked until Update sees it no longer alive and hands it
        // back to its pool, or drops it from tracking if it has been destroyed.
        m_active_particle_systems.Add(ps);
    }

    /// <summary>
    /// With no manager awake yet, the request is silently dropped.
    /// </summary>
    public static void play_one_shot_effect_static(GameObject particle_prefab, Transform parent)
    {
        if(s_instance != null)
        {
            s_instance.play_one_shot_effect(particle_prefab, parent);
        }
    }

    public static void play_one_shot_effect_static(GameObject particle_prefab, Vector3 position, Transform parent)
    {
        if(s_instance != null)
        {
            s_instance.play_one_shot_effect(particle_prefab, position, parent, true);
        }
    }

    public static void play_one_shot_effect_static(GameObject particle_prefab, Vector3 position, Transform parent, bool remove_from_parent)
    {
        if(s_instance != null)
        {
            s_instance.play_one_shot_effect(particle_prefab, position, parent, remove_from_parent);
        }
    }

    public static void play_one_shot_effect_static(GameObject particle_prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent)
    {
        if(s_instance != null)
        {
            s_instance.play_one_shot_effect(particle_prefab, position, rotation, scale, parent, true);
        }
    }

    public static void play_one_shot_effect_static(GameObject particle_prefab, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent, bool remove_from_parent)
    {
        if(s_instance != null)
        {
            s_instance.play_one_shot_effect(particle_prefab, position, rotation, scale, parent, remove_from_parent);
        }
    }

    
    /// <summary>
    /// Pools are keyed by prefab name, so different prefabs with the same name share one pool. A
    /// later call for an existing name only logs and leaves that pool and its size unchanged. Each
    /// pool is a GameObjectPool component added to this manager's object.
    /// </summary>
    public void create_particle_pool(GameObject particle_prefab, int count)
    {
        if(particle_prefab != null)
        {
            GameObjectPool particle_pool;
            m_particle_pools.TryGetValue(particle_prefab.name, out particle_pool);
            if(particle_pool == null)
            {
                GameObjectPool new_pool = (GameObjectPool)this.gameObject.AddComponent(typeof(GameObjectPool));
                new_pool.init(count, count, particle_prefab, m_particle_pool_parent.transform);
                m_particle_pools.Add(particle_prefab.name, new_pool);
            }
            else
            {
                TSDebug.Log("A pool already exsists for the particle");
            }
        }
    }

    /// <summary>
    /// Returns null for a null prefab. A prefab never registered through init still works: a pool
    /// for it is created here with both counts set to 1.
    /// </summary>
    public ParticleSystem get_particle_system(GameObject particle_prefab)
    {
        ParticleSystem particle_system = null;

        if(particle_prefab != null)
        {
            GameObjectPool particle_pool;
            m_particle_pools.TryGetValue(particle_prefab.name, out particle_pool);
            if(particle_pool != null)
            {
                particle_system = particle_pool.get_component<ParticleSystem>();
            }
            else
            {
                GameObjectPool new_pool = (GameObjectPool)this.gameObject.AddComponent(typeof(GameObjectPool));
                new_pool.init(1, 1, particle_prefab, m_particle_pool_parent.transform);
                m_particle_pools.Add(particle_prefab.name, new_pool);
                particle_system = new_pool.get_component<ParticleSystem>();
            }
        }
        return particle_system;
    }

    /// <summary>
    /// Looks up the pool by the object's own name first. It then tries that name with its last
    /// seven characters removed, which matches objects whose name has a suffix after the prefab
    /// name.
    /// </summary>
    public void return_particle_system(ParticleSystem particle_system)
    {
        GameObjectPool particle_pool = null;
        if(!m_particle_pools.TryGetValue(particle_system.gameObject.name, out particle_pool))
        {
            m_particle_pools.TryGetValue(particle_system.gameObject.name.Substring(0, particle_system.gameObject.name.Length - 7), out particle_pool);
        }
        
        if(particle_pool != null)
        {
            // Resets the local pose and stops and clears the system and its children, so the next
            // caller of get_particle_system gets a stopped, empty system.
            particle_system.transform.localPosition = Vector3.zero;
            particle_system.transform.localRotation = Quaternion.identity;
            particle_system.transform.localScale = Vector3.one;
            if(particle_system.isPlaying)
            {
                particle_system.Stop(true);
            }
            particle_system.Clear(true);
            particle_pool.return_object(particle_system);
        }
        else
        {
            Destroy(particle_system.gameObject);
            TSDebug.LogWarning("The particle " + particle_system.gameObject.name + " was returned, but it can not be matched to any pools.");
        }
    }
    
    public GameObject get_particle_system_object(GameObject particle_prefab)
    {
        if(particle_prefab != null)
        {
            ParticleSystem particle_system = get_particle_system(particle_prefab);
            if(particle_system != null)
            {
                return particle_system.gameObject;
            }
        }

        return null;
    }

    /// <summary>
    /// Objects without a ParticleSystem component are ignored with no warning; only a null object
    /// logs one.
    /// </summary>
    public void return_particle_system_object(GameObject particle_object)
    {
        if(particle_object != null)
        {
            ParticleSystem particle_system = particle_object.GetComponent<ParticleSystem>();
            if(particle_system != null)
            {
                return_particle_system(particle_system);
            }
        }
        else
        {
            TSDebug.LogWarning("Trying to return a particle that is null");
        }
    }

    /// <summary>
    /// Walks backwards so that removals do not shift entries not yet visited. A tracked system
    /// whose object was destroyed compares equal to null under Unity's equality and is dropped
    /// without being returned. IsAlive(true) includes child systems, so an effect is returned only
    /// after all its children finish.
    /// </summary>
    public void Update()
    {
        for(int i = m_active_particle_systems.Count - 1; i >= 0; --i)
        {
            if(m_active_particle_systems[i] == null)
            {
                m_active_particle_systems.RemoveAt(i);
            }
            else if(!m_active_particle_systems[i].IsAlive(true))
            {
                return_particle_system(m_active_particle_systems[i]);
                m_active_particle_systems.Remove(m_active_particle_systems[i]);
            }
        }
    }
}
