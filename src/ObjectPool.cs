/*
 * Pools plain class instances on a locked stack. The constructor prebuilds instances, get_object
 * pops one or creates a new T when empty, and return_object pushes an item back unless it is
 * already pooled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ObjectPool< T > where T : class, new()
{
	private Stack< T > m_pool;
	private readonly object m_pool_lock;


	public ObjectPool( int initial_capacity, int initial_count )
	{
		m_pool_lock = new object();
		
		m_pool = new Stack< T >( initial_capacity );

		for( int i = 0; i < initial_count; ++i )
		{
			m_pool.Push( new T() );
		}
	}

	public T get_object()
	{
		lock( m_pool_lock )
		{
			if ( m_pool.Count == 0 )
			{
				return new T();
			}
			else
			{
				return m_pool.Pop();
			}
		}
	}

	public void return_object( T item )
	{
		if ( item == null )
		{
			return;
		}
		
		lock( m_pool_lock )
		{
			if( !m_pool.Contains( item ) )
			{
				m_pool.Push( item );
			}
			else
			{
			}
		}
	}

	public int get_count()
	{
		lock( m_pool_lock )
		{
			return m_pool.Count;
		}
	}

	public void dispose_all_objects()
	{
		//check if T is disposable
		if(typeof(IDisposable).IsAssignableFrom(typeof(T)))
		{
			foreach( T item in m_pool )
			{
				( item as IDisposable ).Dispose();
			}
		}
	}
}
