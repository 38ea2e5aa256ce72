/*
 * Recycles instances of one prefab so they need not be created and destroyed repeatedly. init
 * fills a stack with inactive copies. get_object pops and activates one, or instantiates a fresh
 * one when the stack is empty. return_object deactivates an item, puts it back under the pool
 * parent and pushes it. repopulate switches the prefab and refills to the initial count; only
 * objects sitting in the stack are tracked, so destroy_all_objects leaves handed-out objects
 * alone.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPool : MonoBehaviour
{
    private Stack<GameObject> m_pool;
    private int m_initial_count;

	private GameObject m_prefab;
	private Transform m_parent = null;

    private readonly object m_pool_lock = new object();

    public void init( int initial_capacity, int initial_count, GameObject prefab, Transform parent )
    {
		m_pool = new Stack<GameObject>( initial_capacity );
		// Kept so repopulate can rebuild the same number of instances later.
		m_initial_count = initial_count;
		m_prefab = prefab;
		m_parent = parent;
		for( int i = 0; i < initial_count; ++i )
		{
			GameObject game_object = Instantiate( prefab ) as GameObject;
			game_object.SetActive( false );
			if( parent != null )
			{
				game_object.transform.parent = parent;
			}
			m_pool.Push( game_object );
		}
    }
	
	public void init( int initial_capacity, int initial_count, Component prefab, Transform parent )
	{
		init( initial_capacity, initial_count, prefab.gameObject, parent );
	}
	
	public void repopulate( GameObject prefab )
	{
		m_prefab = prefab;
		destroy_all_objects();
		for( int i = 0; i < m_initial_count; ++i )
		{
			GameObject game_object = Instantiate( prefab ) as GameObject;
			game_object.SetActive( false );
			if( m_parent != null )
			{
				game_object.transform.parent = m_parent;
			}
			m_pool.Push( game_object );
		}
	}
	
	public void repopulate( Component prefab )
	{
		repopulate( prefab.gameObject );
	}
	
	public GameObject get_prefab()
	{
		return m_prefab;
	}
	
	/// <summary>
	/// Matches by name only. Unity names a copy made by Instantiate after its source with "(Clone)"
	/// appended, so for a prefab named Coin both "Coin" and "Coin(Clone)" count, while a renamed
	/// instance does not.
	/// </summary>
	public bool is_object_prefab_instance( GameObject item )
	{
		if( item.name == m_prefab.name )
		{
			return true;
		}
		if( item.name == m_prefab.name + "(Clone)" )
		{
			return true;
		}
		
		return false;
	}
	
	public bool is_object_prefab_instance( Component item )
	{
		return is_object_prefab_instance( item.gameObject );
	}

    public GameObject get_object()
    {
		lock( m_pool_lock )
		{
	        if ( m_pool.Count == 0 )
	        {
	            // A fresh instance is active as created and is not placed under the pool parent;
	            // it joins the pool only when returned.
	            return Instantiate( m_prefab ) as GameObject;
	        }
			else
			{
				GameObject game_object = m_pool.Pop();
				game_object.SetActive( true );
				return game_object;
			}
		}
    }
	
	public T get_component< T >() where T : Component
	{
		return get_object().GetComponent< T >();
	}

    public void return_object( GameObject item )
    {
	    if ( item == null )
	    {
	        return;
	    }

		lock( m_pool_lock )
		{
	        // Returning an object already in the stack does nothing, so a double return cannot
	        // hand the same object out twice; the check scans the whole stack.
	        if( !m_pool.Contains( item ) )
	        {
				item.SetActive( false );
				if( m_parent != null )
				{
					item.transform.parent = m_parent;
				}
				m_pool.Push( item );
	        }
		    else
		    {
		    }
		}
	}
	
	public void return_object( Component item )
	{
		return_object( item.gameObject );
	}

    public int get_count()
    {
        lock (m_pool_lock)
        {
            return m_pool.Count;
        }
    }

    public void destroy_all_objects()
    {
        lock (m_pool_lock)
        {
            // Empties the pool, skipping entries that were already destroyed.
            while (m_pool.Count > 0)
            {
                GameObject game_object = m_pool.Pop();
                if (game_object != null)
                {
                    Destroy(game_object);
                }
            }
        }
    }
}
