using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public abstract class SpawnerBase : MonoBehaviour
{
	[SerializeField]
	int m_max_num_of_spawns_low = 5;
	[SerializeField]
	int m_max_num_of_spawns_medium = 5;
	[SerializeField]
	int m_max_num_of_spawns_high = 5;

	private static SpawnerBase s_instance = null;
	protected const int FILE_VERSION_NUMBER = 1;

	protected List<ItemBase[]> m_spawnable_items;
	protected LinkedList<ItemBase> m_instantiated_objects = new LinkedList<ItemBase>();
	protected int[] m_spawnable_item_count = new int[(int)ItemBase.ItemType.ITEM_TYPE_COUNT];
	protected int[] m_max_item_count = new int[(int)ItemBase.ItemType.ITEM_TYPE_COUNT];
	protected int m_current_spawns;
	protected int m_max_num_of_spawns;
	protected int[] m_random_chance_for_item_type = new int[(int)ItemBase.ItemType.ITEM_TYPE_COUNT];
	protected bool m_use_game_object_for_spawning = false;
	protected bool m_spawning_paused = false;
	protected Action<ItemBase>[] m_item_spawned_delegate = new Action<ItemBase>[(int)ItemBase.ItemType.ITEM_TYPE_COUNT];

	private int m_total_number_of_spawns = 0;

	//-----------------------------------------------------------------------------
	/**
	* \brief Awakes and sets instance
	*
	* 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void Awake()
	{
		// The most recently awoken spawner becomes the shared instance.
		s_instance = this;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns a reference to the current instanced spawn
	*
	* 
	* \return SpawnerBase
	*/
	//-----------------------------------------------------------------------------
	public static SpawnerBase get_instance()
	{
		return s_instance;
	}

	/// <summary>
	/// Items counted here are subtracted from m_current_spawns in get_number_of_spawns, so they do
	/// not use up the global spawn limit in spawn_item.
	/// </summary>
	abstract protected int get_count_of_non_counted_items();
	abstract protected bool does_item_type_use_collection_id(ItemBase.ItemType item_type);
	abstract protected void init_item_base(LinkedListNode<ItemBase> nref, ItemBase item_base);

	/// <summary>
	/// should be called before anything else
	/// </summary>
	public virtual void init()
	{
		ScalabilityManager.DeviceCategories current_device = ScalabilityManager.get_current_device_category_static();

		// A category other than these three leaves m_max_num_of_spawns unchanged, which is 0
		// unless set earlier. In that case can_spawn_anything is always false.
		if (current_device == ScalabilityManager.DeviceCategories.DEVICE_LOW)
			m_max_num_of_spawns = m_max_num_of_spawns_low;
		else if (current_device == ScalabilityManager.DeviceCategories.DEVICE_MEDIUM)
			m_max_num_of_spawns = m_max_num_of_spawns_medium;
		else if (current_device == ScalabilityManager.DeviceCategories.DEVICE_HIGH)
			m_max_num_of_spawns = m_max_num_of_spawns_high;

		// There is one slot per ItemType, indexed by the type's int value. Slots stay null until
		// the derived class fills them.
		m_spawnable_items = new List<ItemBase[]>((int)ItemBase.ItemType.ITEM_TYPE_COUNT);

		// Counts and limits are cleared here. The derived init is expected to set
		// m_max_item_count, otherwise can_spawn_item_of_type is false for every type.
		for (int i = 0; i < (int)ItemBase.ItemType.ITEM_TYPE_COUNT; i++)
		{
			//add an empty slot for each item type
			m_spawnable_items.Add(null);
			//init the arrays to zero
			m_spawnable_item_count[i] = 0;
			m_max_item_count[i] = 0;
		}
	}
	/// <summary>
	/// performs logic that must be after the derived classed ::init is called
	/// </summary>
	protected void post_init()
	{
		// This must run after the derived init has filled m_spawnable_items. Run earlier, every
		// total stays 0 and the weighted pick never returns an item.
		for (int i = 0; i < (int)ItemBase.ItemType.ITEM_TYPE_COUNT; i++)
		{
			// The total is reset before summing, so calling post_init again does not double the
			// weights.
			m_random_chance_for_item_type[i] = 0;

			ItemBase[] items = get_item_base_array_of_type((ItemBase.ItemType)i);

			// Types the derived class left empty keep a total of 0.
			if (items == null)
				continue;

			// tally up random chance for all items
			foreach (ItemBase item in items)
			{
				m_random_chance_for_item_type[i] += item.get_percent_chance();
			}
		}
	}

	//-----------------------------------------------------------------------------
	/**
	* \brief Registers a delegate to be called when a item type is spawned
	*
	* Can be used to do custom spawn logic
	* 
	* \param item_type What type of item that is being spawned
	* \param item_type_spawned_logic delegate that points to appropriate function to execute
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void register_delegate_for_item_spawned(ItemBase.ItemType item_type, Action<ItemBase> item_type_spawned_logic)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
		{
			// Delegates are combined, so registering the same handler twice makes it run twice per
			// spawn.
			m_item_spawned_delegate[(int)item_type] += item_type_spawned_logic;
		}
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Unregisters the delegate of the function to be called
	*
	* 
	* \param item_type 
	* \param item_type_spawned_logic delegate that should point to appropriate function
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void unregister_delegate_for_item_spawned(ItemBase.ItemType item_type, Action<ItemBase> item_type_spawned_logic)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
		{
			m_item_spawned_delegate[(int)item_type] -= item_type_spawned_logic;
		}
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Pauses the spawning
	*
	* Keeps track of the game state
	* 
	* \param pause Whether or not the game is paused
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void pause_spawning(bool pause)
	{
		m_spawning_paused = pause;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns the number of spawns
	*
	* 
	* \return int
	*/
	//-----------------------------------------------------------------------------
	public int get_number_of_spawns()
	{
		// This can be lower than m_current_spawns. can_spawn_anything compares the raw
		// m_current_spawns, so the two checks can disagree.
		return m_current_spawns - get_count_of_non_counted_items();
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns the max number of spawns
	*
	* 
	* \return int
	*/
	//-----------------------------------------------------------------------------
	public int get_max_number_of_spawns()
	{
		return m_max_num_of_spawns;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns whether or not anything can be spawned in the game
	*
	* 
	* \return bool
	*/
	//-----------------------------------------------------------------------------
	public bool can_spawn_anything()
	{
		// Unlike spawn_item, this uses the raw count, which includes non-counted items.
		return !m_spawning_paused && m_current_spawns < m_max_num_of_spawns;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns whether or not the game spawning is paused
	*
	* 
	* \return bool
	*/
	//-----------------------------------------------------------------------------
	public bool is_spawning_paused()
	{
		return m_spawning_paused;
	}

	////////////////////////////////////////////////////////////////////
	//-----------------------------------------------------------------------------
	/**
	* \brief Spawns a prefab
	*
	* 
	* \param item Prefab to spawn
	* \return ItemBase
	*/
	//-----------------------------------------------------------------------------
	public ItemBase spawn_from_prefab(ItemBase item)
	{
		if (!item)
			return null;

		return create_object(item, get_item_spawn_location(item.get_item_type()), get_item_spawn_parent(item.get_item_type()), true);
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Spawns a random item of a given type
	*
	* 
	* \param type Type of item to spawn
	* \return ItemBase
	*/
	//-----------------------------------------------------------------------------
	public ItemBase spawn_random_item_of_type(ItemBase.ItemType type)
	{
		return spawn_random_item_of_type(type, true, true, true);
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Spawns an item of given type with certain flags (discussed below)
	*
	* The flags allow for finer tuning on what exactly is spawned. A typical usage would
	* 1. Check the spawn_limit and type_limit flags to see if it's OK to spawn a given type of item
	* 2. Pick a random item of that type
	* 3. Check to items limit flag to see if it's OK to spawn that item
	* 
	* \param item_type 
	* \param uses_spawn_limit Whether or not an item is allowed to spawn 
	* \param uses_type_limit Whether or not the type of item is allowed to spawn
	* \param uses_item_limit Whether or not the item has gone past it's spawn limit
	* \return ItemBase
	*/
	//-----------------------------------------------------------------------------
	public ItemBase spawn_random_item_of_type(ItemBase.ItemType item_type, bool uses_spawn_limit, bool uses_type_limit, bool uses_item_limit)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
		{
			// store up all spawnable items that have not reached their limit
			List<ItemBase> items = new List<ItemBase>();

			// This expects the slot for this type to be filled. A null slot from init is not
			// skipped here, unlike in get_item_base_array_of_type's callers.
			for (int i = 0; i < m_spawnable_items[(int)item_type].Length; ++i)
			{
				// add to the list if this item has not reached its limit
				if (get_item_count(m_spawnable_items[(int)item_type][i]) < m_spawnable_items[(int)item_type][i].get_limit())
				{
					items.Add(m_spawnable_items[(int)item_type][i]);
				}
			}

			if (items.Count == 0)
				return null;

			// pick a random item from the list of potential items
			int index = UnityEngine.Random.Range(0, items.Count);

			ItemBase item_to_spawn = items[index];

			// The chosen item is looked up again by type and ids, so the three limit flags are
			// applied in spawn_item.
			return spawn_item(item_to_spawn.get_item_type(), item_to_spawn.get_collection_identifier(), item_to_spawn.get_item_identifier(), uses_spawn_limit, uses_type_limit, uses_item_limit);
		}

		return null;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Spawns a random item of a given type and taking percent chance into account
	*
	* The flags allow for finer tuning on what exactly is spawned. A typical usage would
	* 1. Check the spawn_limit and type_limit flags to see if it's OK to spawn a given type of item
	* 2. Pick a random item of that type using percent chance
	* 3. Check to items limit flag to see if it's OK to spawn that item
	* 
	* \param item_type 
	* \param uses_spawn_limit Whether or not an item is allowed to spawn 
	* \param uses_type_limit Whether or not the type of item is allowed to spawn
	* \param uses_item_limit Whether or not the item has gone past it's spawn limit
	* \return ItemBase
	*/
	//-----------------------------------------------------------------------------
	public ItemBase spawn_random_item_of_type_using_percent_chance(ItemBase.ItemType item_type, bool uses_spawn_limit, bool uses_type_limit, bool uses_item_limit)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
		{
			// pick a random number out of our total 100 percentage chance
			int random_chance = UnityEngine.Random.Range(0, m_random_chance_for_item_type[(int)item_type]);

			// store up all items for the item type
			ItemBase[] items_of_type = get_item_base_array_of_type(item_type);
			if (items_of_type != null)
			{
				foreach (ItemBase item in items_of_type)
				{
					// An item that is at its limit or refuses can_spawn still has its share
					// subtracted below, so the roll goes negative and the next spawnable item
					// wins. For example, with 50, 30, 20, a roll of 10 and the first item blocked:
					// 10 - 50 = -40, and -40 < 30 picks the second item.
					if (random_chance < item.get_percent_chance() && get_item_count(item) < item.get_limit() && item.can_spawn())
					{
						return spawn_item(item.get_item_type(), item.get_collection_identifier(), item.get_item_identifier(), uses_spawn_limit, uses_type_limit, uses_item_limit);
					}
					else
					{
						// Subtracting each passed item's share is what makes each item's chance
						// proportional to its weight. This depends on the array order being the
						// same order used when the totals were summed.
						random_chance -= item.get_percent_chance();
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	///  resets the logic for the given game object for reuse by the spawner
	/// </summary>
	/// <param name="game_object"></param>
	public void reset_object_position(GameObject game_object)
	{
		// The object must have a Rigidbody.
		game_object.GetComponent<Rigidbody>().isKinematic = false;
		game_object.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// This uses the spawn location for ITEM_NONE, not the object's own type. The velocity is
		// cleared so the reused object does not keep its old motion.
		game_object.transform.position = get_item_spawn_location(ItemBase.ItemType.ITEM_NONE);
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Spawns an item of a given type, regardless of collection
	*
	* 
	* \param item_type 
	* \param identifier 
	* \param uses_spawn_limit 
	* \param uses_type_limit 
	* \param uses_item_limit 
	* \return ItemBase
	*/
	//-----------------------------------------------------------------------------
	public ItemBase spawn_item(ItemBase.ItemType item_type, int identifier, bool uses_spawn_limit, bool uses_type_limit, bool uses_item_limit)
	{
		return spawn_item(item_type, -1, identifier, uses_spawn_limit, uses_type_limit, uses_item_limit);
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Spawns an item of given type listed in a collection
	*
	* 
	* \param item_type 
	* \param collection_identifier ID of collection
	* \param item_identifier ID of item within collection
	* \param uses_spawn_limit Whether or not an item is allowed to spawn 
	* \param uses_type_limit Whether or not the type of item is allowed to spawn
	* \param uses_item_limit Whether or not the item has gone past it's spawn limit
	* \return ItemBase
	*/
	//-----------------------------------------------------------------------------
	public ItemBase spawn_item(ItemBase.ItemType item_type, int collection_identifier, int item_identifier, bool uses_spawn_limit, bool uses_type_limit, bool uses_item_limit)
	{
		// check whether or not spawning is allowed
		if (uses_spawn_limit && get_number_of_spawns() >= m_max_num_of_spawns)
		{
			return null;
		}
		// check with the type of user can spawn that item
		if (uses_type_limit && !can_spawn_item_of_type(item_type))
		{
			return null;
		}

		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
		{
			ItemBase item = find_item_base_in_array(item_type, collection_identifier, item_identifier);

			if (item != null)
			{
				// check with the individual item can be spawned
				if (uses_item_limit && get_item_count(item) >= item.get_limit())
				{
					return null;
				}
				return create_object(item, get_item_spawn_location(item_type), get_item_spawn_parent(item_type), true);
			}
		}

		return null;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Creates the object to spawn
	*
	* 
	* \param item Item to spawn
	* \param location 
	* \param increment_total 
	* \return ItemBase
	*/
	//-----------------------------------------------------------------------------
	protected ItemBase create_object(ItemBase item, Vector3 location, bool increment_total)
	{
		return create_object(item, location, gameObject, increment_total);
	}
	protected ItemBase create_object(ItemBase item, Vector3 location, GameObject object_parent, bool increment_total)
	{
		return create_object(item, location, Quaternion.identity, object_parent, increment_total);
	}

	//--------------------------------------------------------------
	//											    [OVERLOADED]
	/**
	* \brief Creates the object to spawn under the given parent with the given rotation
	*
	* 
	*
	* \param item
	* \param location
	* \param rotation
	* \param object_parent
	* \param increment_total
	*
	* \return
	*/
	//--------------------------------------------------------------
	protected ItemBase create_object(ItemBase item, Vector3 location, Quaternion rotation, GameObject object_parent, bool increment_total)
	{
		// With a null parent nothing is instantiated and no counter changes.
		if (object_parent != null)
		{
			// actually create the object
			GameObject object_for_prefab_instantiate = GameObject.Instantiate(item.gameObject) as GameObject;

			ItemBase item_base = object_for_prefab_instantiate.GetComponent<ItemBase>();

			// The prefab's own local position is kept as an offset, so the item lands at the spawn
			// location plus whatever offset the prefab was authored with.
			Vector3 prefab_positional_offset = object_for_prefab_instantiate.transform.localPosition;

			// The parent is set before localPosition, so the location is taken relative to the
			// parent. Only the rotation is set in world space.
			object_for_prefab_instantiate.transform.parent = object_parent.transform;
			object_for_prefab_instantiate.transform.localPosition = location + prefab_positional_offset;
			object_for_prefab_instantiate.transform.rotation = rotation;

			//keep track of the objects
			m_current_spawns++;

			// Loading passes false, so restored items do not raise the lifetime total that is
			// saved separately in SaveSystem.
			if (increment_total)
				m_total_number_of_spawns++;

			// The logic below does not pertain to non level based items
			///////////////////////////////////////////////////////////////////////////////////////
			if (MathHelper.within((int)item.get_item_type(), 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
			{
				m_spawnable_item_count[(int)item.get_item_type()]++;

				// The list node is handed to the item so that destroy_object can remove it later
				// through get_node_reference without searching the list.
				init_item_base(m_instantiated_objects.AddLast(item_base), item_base);

				// Listeners run after the item is tracked and counted, so a listener sees the new
				// item already included in the counts.
				if (m_item_spawned_delegate[(int)item.get_item_type()] != null)
				{
					m_item_spawned_delegate[(int)item.get_item_type()].Invoke(item_base);
				}
			}
			///////////////////////////////////////////////////////////////////////////////////////

			return item_base;
		}
		else
		{
			return null;
		}
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Finds an item by type and ID
	*
	* 
	* \param item_type 
	* \param collection_id 
	* \param item_id 
	* \return ItemBase
	*/
	//-----------------------------------------------------------------------------
	protected ItemBase find_item_base_in_array(ItemBase.ItemType item_type, int collection_id, int item_id)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
		{
			// must we check by the collection id or not
			if (does_item_type_use_collection_id(item_type))
			{
				foreach (ItemBase temp_item in m_spawnable_items[(int)item_type])
				{
					if (temp_item.is_correct_item(item_type, collection_id, item_id))
					{
						return temp_item;
					}
				}
			}
			else
			{
				foreach (ItemBase temp_item in m_spawnable_items[(int)item_type])
				{
					if (temp_item.is_correct_item(item_type, item_id))
					{
						return temp_item;
					}
				}
			}
		}

		return null;
	}

	//-----------------------------------------------------------------------------
	/**
	* \brief Returns whether or not an item type maybe spawned
	*
	* 
	* \param item_type 
	* \return bool
	*/
	//-----------------------------------------------------------------------------
	public bool can_spawn_item_of_type(ItemBase.ItemType item_type)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
		{
			// Both counts are per type, so a type whose maximum was never set can never spawn
			// while this check is used.
			return m_spawnable_item_count[(int)item_type] < m_max_item_count[(int)item_type];
		}

		return false;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns an array of certain item type
	*
	* 
	* \param item_type Item type to return
	* \return ItemBase[]
	*/
	//-----------------------------------------------------------------------------
	public ItemBase[] get_item_base_array_of_type(ItemBase.ItemType item_type)
	{
		if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
		{
			return m_spawnable_items[(int)item_type];
		}

		return null;
	}

	// destroy the object
	//////////////////////////////////////////////////////////////////////////////

	//-----------------------------------------------------------------------------
	/**
	* \brief Destroys item
	*
	* 
	* \param item Item to destroy
	* \param destroy 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void destroy_object(ItemBase item, bool destroy)
	{
		// Keep track of items we have spawned
		m_instantiated_objects.Remove(item.get_node_reference());

		// The per-type count is only lowered for types in range, matching the only case where
		// create_object raised it.
		if (MathHelper.within((int)item.get_item_type(), 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
		{
			m_spawnable_item_count[(int)item.get_item_type()]--;
		}

		m_current_spawns--;

		// Passing false only stops tracking the object. The GameObject stays in the scene.
		if (destroy)
		{
			GameObject.Destroy(item.gameObject);
		}
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns the path to the game data
	*
	* 
	* \return string
	*/
	//-----------------------------------------------------------------------------
	static protected string GetDocumentsPath()
	{
		return Application.persistentDataPath;
	}

	public void save_instance_data(int scene_number)
	{
		// The lifetime spawn total is stored in SaveSystem rather than in the scene file, so it is
		// shared across scenes.
		SaveSystem.SetInt("SB::total_spawns", m_total_number_of_spawns);

		save_to_file(scene_number);
	}
	public void load_instance_data(int scene_number)
	{
		// The current total is used as the default when no value has been saved.
		m_total_number_of_spawns = SaveSystem.GetInt("SB::total_spawns", m_total_number_of_spawns);

		load_from_file(scene_number);
	}

	//-----------------------------------------------------------------------------
	/**
	* \brief Saves game specific data
	*
	* 
	* \param scene_number 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	virtual protected void save_to_file(int scene_number)
	{
		// There is one file per scene number in the persistent data folder. Any existing file is
		// deleted first, so each save fully replaces it.
		string dest = GetDocumentsPath() + "/save" + scene_number + ".dat";

		if (File.Exists(dest))
			File.Delete(dest);

		// Layout: version, object count, then for each item: type, collection id (only for types
		// that use one), item id, x, y, z and the item's own data. load_from_file must read back
		// in exactly this order.
		BinaryWriter writer = new BinaryWriter(File.Create(dest));

		// write version number
		writer.Write(FILE_VERSION_NUMBER);

		int count = m_instantiated_objects.Count;

		// The count written is the number of tracked nodes.
		writer.Write(count);

		foreach (ItemBase item in m_instantiated_objects)
		{
			if (item)
			{
				writer.Write((int)item.get_item_type());

				// store up position
				if (does_item_type_use_collection_id(item.get_item_type()))
					writer.Write(item.get_collection_identifier());
				writer.Write(item.get_item_identifier());
				writer.Write(item.transform.position.x);
				writer.Write(item.transform.position.y);
				writer.Write(item.transform.position.z);
				// The item's own data comes last in each record, so its size must be read back
				// exactly by load_game_specific_data.
				item.save_game_specific_data(writer);
			}
		}

		writer.Close();
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Loads game specific data
	*
	* 
	* \param scene_number 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	virtual protected void load_from_file(int scene_number)
	{
		string filename = GetDocumentsPath() + "/save" + scene_number + ".dat";

		if (!File.Exists(filename))
		{
			return;
		}
		// Any read error, such as a truncated file, is caught, and loading stops with whatever
		// objects were already created.
		try
		{
			BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open));

			int file_version = reader.ReadInt32();

			// A file with a different version is ignored entirely rather than partly read.
			if (file_version != FILE_VERSION_NUMBER)
			{
				reader.Close();
				return;
			}

			int num_of_objects = reader.ReadInt32();
			ItemBase.ItemType item_type;
			int collection_id;
			int item_id;
			Vector3 position;


			for (int i = 0; i < num_of_objects; ++i)
			{
				item_type = (ItemBase.ItemType)reader.ReadInt32();
				if (does_item_type_use_collection_id(item_type))
				{
					collection_id = reader.ReadInt32();
				}
				else
				{
					// -1 is the same collection id that the two-argument spawn_item uses for items
					// without a collection.
					collection_id = -1;
				}
				item_id = reader.ReadInt32();

				position.x = reader.ReadSingle();
				position.y = reader.ReadSingle();
				position.z = reader.ReadSingle();

				if (MathHelper.within((int)item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT))
				{
					bool record_loaded = false;
					foreach (ItemBase temp_item in m_spawnable_items[(int)item_type])
					{
						if (does_item_type_use_collection_id(item_type) ? temp_item.is_correct_item(item_type, collection_id, item_id) : temp_item.is_correct_item(item_type, item_id))
						{
							// Restored items are placed under this spawner's own GameObject at the
							// saved world position. They are still counted
							// in m_current_spawns, but not in the lifetime total.
							ItemBase created_object = create_object(temp_item, position, false);
							
							if (created_object)
							{
								created_object.transform.position = position;
								created_object.load_game_specific_data(reader);
								record_loaded = true;
							}
							// Only the first matching spawnable item is restored for each record.
							break;
						}
					}
					// A record whose item-specific data could not be read ends the loop, because
					// the rest of the file cannot be read at the right offset.
					if (!record_loaded)
						i = num_of_objects;
				}
				else
				{
					// A type outside the tracked range ends the loop, because the rest of the
					// record's layout cannot be known.
					i = num_of_objects;
				}
			}

			reader.Close();
		}
		catch (Exception)
		{
		}
	}

	//-----------------------------------------------------------------------------
	/**
	* \brief Returns if an item is in the scene
	*
	* 
	* \param item_base 
	* \return bool
	*/
	//-----------------------------------------------------------------------------
	public bool is_item_in_scene(ItemBase item_base)
	{
		if (item_base)
		{
			foreach (ItemBase item in m_instantiated_objects)
			{
				if (item && item_base.is_correct_item(item))
				{
					return true;
				}
			}
		}

		return false;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns the total number of spawned objects
	*
	* 
	* \return int
	*/
	//-----------------------------------------------------------------------------
	public int get_total_number_of_spawns()
	{
		return m_total_number_of_spawns;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns count of an item type
	*
	* 
	* \param item_to_count Item type
	* \return int
	*/
	//-----------------------------------------------------------------------------
	public int get_item_count(ItemBase item_to_count)
	{
		int count = 0;
		foreach (ItemBase item in m_instantiated_objects)
		{
			// The match goes through is_correct_item on the item being counted, so copies made
			// from the same prefab count together.
			if (item_to_count.is_correct_item(item))
			{
				count++;
			}
		}

		return count;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns bonus item count
	*
	* 
	* \return int
	*/
	//-----------------------------------------------------------------------------
	public int get_item_count_by_bonus_type<BonusType>() where BonusType : Component
	{
		int item_count = 0;
		foreach (ItemBase item in m_instantiated_objects)
		{
			// Every tracked item must still exist here. A destroyed item left in the list would
			// fail this call.
			if (item.GetComponent<BonusType>() != null)
			{
				item_count++;
			}
		}

		return item_count;
	}

	//-----------------------------------------------------------------------------
	/**
	* \brief Causes explosion on spawned objects
	*
	* 
	* \param explosionForce 
	* \param explosionPosition 
	* \param explosionRadius 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius)
	{
		cause_explosion_to_spawned_objects(explosionForce, explosionPosition, explosionRadius, 0.0f, ForceMode.Force);
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Causes explosion on spawned objects
	*
	* 
	* \param explosionForce 
	* \param explosionPosition 
	* \param explosionRadius 
	* \param upwardsModifier 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
	{
		cause_explosion_to_spawned_objects(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Causes explosion on spawned objects
	*
	* 
	* \param explosionForce 
	* \param explosionPosition 
	* \param explosionRadius 
	* \param upwardsModifier 
	* \param mode 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void cause_explosion_to_spawned_objects(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
	{
		foreach (ItemBase item in m_instantiated_objects)
		{
			// Items without a Rigidbody, or whose objects were destroyed, are skipped.
			if (item && item.GetComponent<Rigidbody>())
				item.GetComponent<Rigidbody>().AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, mode);
		}
	}

	//-----------------------------------------------------------------------------
	/**
	* \brief Sets all items in the spawner to be able to be moved about
	*
	* 
	* \param interactive 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void set_all_objects_interactive(bool interactive)
	{
		foreach (ItemBase item in m_instantiated_objects)
		{
			// Unlike the explosion loop, this expects every tracked item to be alive and to have a
			// Rigidbody.
			item.GetComponent<Rigidbody>().isKinematic = !interactive;
			item.GetComponent<Rigidbody>().useGravity = interactive;
			// Items that are not interactive also cannot be redeemed, which keeps physics and
			// pickup in step.
			item.set_can_be_redeemed(interactive);
		}
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns location of item
	*
	* 
	* \param item_type 
	* \return Vector3
	*/
	//-----------------------------------------------------------------------------
	virtual protected Vector3 get_item_spawn_location(ItemBase.ItemType item_type)
	{
		return Vector3.zero;
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Returns GameObject for an item to use as a parent when spawned
	*
	* 
	* \param item_type 
	* \return GameObject
	*/
	//-----------------------------------------------------------------------------
	virtual protected GameObject get_item_spawn_parent(ItemBase.ItemType item_type)
	{
		// The default parent is the spawner itself, which is the same parent the three-argument
		// create_object uses.
		return gameObject;
	}

	//-----------------------------------------------------------------------------
	/**
	* \brief Pauses game object simulation
	*
	* 
	* \param pause 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	virtual public void pause_game_object_simulation(bool pause)
	{
	}
	//-----------------------------------------------------------------------------
	/**
	* \brief Hides objects in the game
	*
	* 
	* \param hide 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	virtual public void hide_game_objects(bool hide)
	{
	}


	//-----------------------------------------------------------------------------
	/**
	* \brief Debug helper that creates the given item at its spawn location
	*
	* 
	* \param item 
	* \return void
	*/
	//-----------------------------------------------------------------------------
	public void DEBUG_create_object(ItemBase item)
	{
		// This passes true, so debug spawns raise the lifetime total and ignore every limit.
		create_object(item, get_item_spawn_location(item.get_item_type()), get_item_spawn_parent(item.get_item_type()), true);
	}
}
