/*
 * Manages a board of peg spots given by serialized descriptions and fills them with pegs from a
 * GameObjectPool added to this object. set_up_peggles places the default pegs, turns every other
 * spot into an available index, then holds some of those back in a first-in, first-out queue.
 * init_peggle_to_random_location fills a random available spot and releases the oldest held-back
 * index to the available list. remove_peggle pushes a freed spot into the queue, so that spot
 * stays out of random picks until later placements release it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PeggleBoard : MonoBehaviour {

    [Serializable]
    public class PeggleDescription
    {
        public bool default_peggle = false;
        public Vector3 local_position = new Vector3(0.0f, 0.0f, 0.0f);
        public bool is_destructible = true;
    }

    [SerializeField]
    private PeggleDescription[] m_peggle_descriptions;

    [SerializeField]
    private int m_do_not_spawn_buffer_size = 5;

    /// <summary>
    /// The capacity of five is only an initial size; the number of indices seeded comes from
    /// m_do_not_spawn_buffer_size.
    /// </summary>
    private Queue<int> m_do_not_spawn_buffer = new Queue<int>(5);
    private PeggleBase[] m_peggles;
    private List<int> m_available_peggle_locations;

    private GameObjectPool m_peggle_pool;

    public void set_peggle_descriptions(PeggleDescription[] peggle_descriptions)
    {
        m_peggle_descriptions = peggle_descriptions;
    }

    /// <summary>
    /// In play mode the pool component is created once and re-initialised with counts of 30 on
    /// every call, and the arrays are rebuilt. Outside play mode the arrays are not allocated and
    /// every description takes the placement branch without storing its result. The seeding loop is
    /// then skipped because the available list is null. With a null prefab in play mode no spots
    /// are listed as available, so nothing is seeded.
    /// </summary>
    public void set_up_peggles(PeggleBase peggle_prefab)
    {
        if(UnityEngine.Application.isPlaying)
        {
            if(m_peggle_pool == null)
            {
                m_peggle_pool = (GameObjectPool)this.gameObject.AddComponent(typeof(GameObjectPool));
            }
            m_peggle_pool.init(30, 30, peggle_prefab, this.transform);
            m_peggles = new PeggleBase[m_peggle_descriptions.Length];
            m_available_peggle_locations = new List<int>(m_peggle_descriptions.Length);
        }
        
        if(peggle_prefab)
        {
            for (int i = 0; i < m_peggle_descriptions.Length; ++i)
            {
                if(!UnityEngine.Application.isPlaying || m_peggle_descriptions[i].default_peggle)
                {
                    PeggleBase peggle = instantiate_peggle_from_pool(m_peggle_descriptions[i].local_position, i, m_peggle_descriptions[i].is_destructible, PopUpManager.FontColors.NONE);

                    if(UnityEngine.Application.isPlaying && peggle != null)
                    {
                        m_peggles[i] = peggle;
                    }
                }
                else
                {
                    m_available_peggle_locations.Add(i);
                }
            }
        }

        // Seeds the queue with m_do_not_spawn_buffer_size random spots taken out of the available
        // list. With fewer available spots than that, seeding stops once the list is empty.
        for(int i = 0; i < m_do_not_spawn_buffer_size && m_available_peggle_locations != null && m_available_peggle_locations.Count > 0; ++i)
        {
            int rand_idx = UnityEngine.Random.Range(0, m_available_peggle_locations.Count);
            m_do_not_spawn_buffer.Enqueue(m_available_peggle_locations[rand_idx]);
            m_available_peggle_locations.RemoveAt(rand_idx);
        }
    }

    /// <summary>
    /// True once play-mode setup has allocated the peg array.
    /// </summary>
    public bool is_instantiated()
    {
        if(m_peggles == null)
        {
            return false;
        }
        return true;
    }

    public int get_count()
    {
        return m_peggle_descriptions.Length;
    }

    /// <summary>
    /// Needs both a held-back index and an available spot. Example: available [2, 7, 9], queue [4,
    /// 5], random pick 1. The peg goes to description 7, available becomes [2, 9, 4] and the queue
    /// [5]. The available count stays the same while the queue shrinks by one. Placement therefore
    /// stops once the queue is empty, until remove_peggle adds to it.
    /// </summary>
    public bool init_peggle_to_random_location(PeggleBase peggle, PopUpManager.FontColors font_color)
    {
        if(peggle && m_do_not_spawn_buffer.Count > 0 && m_available_peggle_locations.Count > 0)
        {
            int rand_idx = UnityEngine.Random.Range(0, m_available_peggle_locations.Count);
            int peggle_desc_idx = m_available_peggle_locations[rand_idx];

            m_available_peggle_locations.RemoveAt(rand_idx);
            m_available_peggle_locations.Add(m_do_not_spawn_buffer.Dequeue());

            peggle.transform.parent = this.transform;
            peggle.transform.localPosition = m_peggle_descriptions[peggle_desc_idx].local_position;
            peggle.set_destructible_peggle(m_peggle_descriptions[peggle_desc_idx].is_destructible);
            peggle.init(peggle_desc_idx, font_color, m_peggle_pool);
            m_peggles[peggle_desc_idx] = peggle;
            return true;
        }
        return false;
    }

    public PeggleBase get_peggle_from_pool()
    {
        if(m_peggle_pool && m_peggle_pool.get_count() > 0)
        {
            return m_peggle_pool.get_component<PeggleBase>();
        }
        return null;
    }

    public PeggleBase instantiate_peggle_from_pool(Vector3 local_pos, int idx, bool destructible, PopUpManager.FontColors font_color)
    {
        if(m_peggle_pool && m_peggle_pool.get_count() > 0)
        {
            PeggleBase peggle = m_peggle_pool.get_component<PeggleBase>();
            peggle.transform.parent = this.transform;
            peggle.transform.localPosition = local_pos;
            peggle.set_destructible_peggle(destructible);
            peggle.init(idx, font_color, m_peggle_pool);
            return peggle;
        }
        return null;
    }

    public void return_peggle_to_pool(GameObject peggle)
    {
        if(m_peggle_pool && peggle)
        {
            m_peggle_pool.return_object(peggle);
        }
    }
    
    public PeggleBase get_peggle(int index)
    {
        if(MathHelper.within(index, 0, m_peggles.Length))
        {
            return m_peggles[index];
        }
        return null;
    }

    public PeggleDescription[] get_peggle_descriptions()
    {
        return m_peggle_descriptions;
    }

    /// <summary>
    /// An index already in the available list is not queued again; otherwise the spot is held back
    /// and its slot cleared. The peg object itself is not returned to the pool here.
    /// </summary>
    public void remove_peggle(int index)
    {
        if(!m_available_peggle_locations.Contains(index))
        {
            m_do_not_spawn_buffer.Enqueue(index);
            m_peggles[index] = null;
        }
    }

    public PeggleBase[] get_peggle_list()
    {
        return m_peggles;
    }
}
