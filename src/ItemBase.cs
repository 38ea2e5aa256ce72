/*
 * Abstract Unity component base for collectible items. Each item is identified by a type, a
 * collection id and an item id, and carries spawn tuning set in the inspector. The spawner hands
 * each item its linked-list node through init or set_reference. Collecting an item runs
 * resolve_object, which passes it back to SpawnerBase according to its destruction behavior. The
 * nested ItemDescription stores the same identity triple on its own, can persist it through
 * SaveSystem, and compares descriptions.
 */
using UnityEngine;
using System.Collections.Generic;

#region Item Base
public abstract class ItemBase : MonoBehaviour
{
    #region Enums, Subclasses
    public enum ItemType
    {
        /// <summary>
        /// Real types count up from 0 (currency 0, prize 1, bonus 2, puzzle 3), so ITEM_TYPE_COUNT
        /// equals 4, the number of real types, and -1 marks an unset type.
        /// </summary>
        ITEM_NONE = -1,
        ITEM_CURRENCY,
        ITEM_PRIZE,
        ITEM_BONUS,
        ITEM_PUZZLE,
        ITEM_TYPE_COUNT
    };
    public class ItemDescription
    {
        public ItemType item_type = ItemType.ITEM_NONE;
        public int collection_identifier = 0;
        public int item_identifier = 0;
        public bool block_type = false;
        /// <summary>
        /// Writes type, collection id and item id under save_string plus the suffixes "_type",
        /// "_cid" and "_itid"; load_instance_data reads the same keys.
        /// </summary>
        public void save_instance_data(string save_string)
        {
            SaveSystem.SetInt(save_string + "_type", (int)item_type);
            SaveSystem.SetInt(save_string + "_cid", collection_identifier);
            SaveSystem.SetInt(save_string + "_itid", item_identifier);
        }
        public void load_instance_data(string save_string)
        {
            // Each read falls back to the field's current value, so a missing key leaves that
            // field unchanged.
            item_type = (ItemType)SaveSystem.GetInt(save_string + "_type", (int)item_type);
            collection_identifier = SaveSystem.GetInt(save_string + "_cid", collection_identifier);
            item_identifier = SaveSystem.GetInt(save_string + "_itid", item_identifier);
        }
		public override bool Equals(object obj)
		{
			return this.Equals((ItemDescription)obj);
		}

		public bool Equals(ItemDescription other)
		{
			// A block-type description matches any description of the same item type and ignores
			// both ids; otherwise all three fields must match.
			if (this.block_type)
			{
				return this.item_type == other.item_type;
			}
			return this.item_type == other.item_type && this.collection_identifier == other.collection_identifier && this.item_identifier == other.item_identifier;
		}

		public override int GetHashCode()
		{
			// Packs the fields into one int; for example prize (1), cid 2, itid 3 gives
			// (1<<24)+(2<<12)+3 = 16785411.
			return (((int)this.item_type << 24) + (this.collection_identifier << 12) + this.item_identifier).GetHashCode();
		}
    };
    public enum DestroyBehavior
    {
        /// <summary>
        /// resolve_object tests this enum with "&lt; DO_NOTHING", so the first two values must stay
        /// ahead of DO_NOTHING for the spawner to be called.
        /// </summary>
        DESTROY_ON_COLLECTION = 0,
        REMOVE_FROM_SPAWNER,
        DO_NOTHING
    };
    public enum ItemCollectSource
    {
        Bucket,
        MysteryBox
    };
    #endregion

    #region Serialized References
    [SerializeField] protected ItemBase.DestroyBehavior m_destruction_behavior = DestroyBehavior.DESTROY_ON_COLLECTION;
    [SerializeField] protected ItemType m_item_type = ItemType.ITEM_NONE;
    [SerializeField] protected int m_collection_identifier = -1;
    [SerializeField] protected int m_item_identifier = -1;
    [SerializeField] protected string m_item_descriptor = string.Empty;
	[SerializeField] protected string m_metric_identifier = string.Empty;
    [SerializeField] protected int m_xp_value = 1;
    [SerializeField] protected int m_percent_chance = 100;
    [SerializeField] protected int m_limit = 5;
    [SerializeField] protected bool m_does_not_spawn_normally = false;
    [SerializeField] protected bool m_bad_effect_item = false;
    [SerializeField] protected GameBase.GameVersion m_version_specific_spawn = GameBase.GameVersion.BOTH;
    protected LinkedListNode<ItemBase> m_node_ref = null;
    #endregion

    #region Readonly Data
    protected Quaternion m_initial_rotation = Quaternion.Euler(-90.0f,200,0);
    protected Vector3 m_original_scale;
    protected bool m_can_be_redeemed = true;
    #endregion

    #region Member Functions
    public string MetricsIdentifier { get { return this.m_metric_identifier; } }

    /// <summary>
    /// Only this method sets m_original_scale, from the current localScale, so it records the
    /// item's size at the moment of registration.
    /// </summary>
    public void init(LinkedListNode<ItemBase> nref)
    {
        m_node_ref = nref;
        m_original_scale = transform.localScale;
    }
    public bool is_correct_item(ItemBase other_item)
    {
        return ((m_item_type == other_item.get_item_type()) && (m_collection_identifier == other_item.get_collection_identifier()) && (m_item_identifier == other_item.get_item_identifier()));
    }
    /// <summary>
    /// This overload leaves the collection id out of the match.
    /// </summary>
    public bool is_correct_item(ItemType item_type, int item_id)
    {
        return ((m_item_type == item_type) && (m_item_identifier == item_id));
    }
    public bool is_correct_item(ItemType item_type, int collection_id, int item_id)
    {
        return ((m_item_type == item_type) && (m_collection_identifier == collection_id) && (m_item_identifier == item_id));
    }
    public GameBase.GameVersion get_game_spawn_version()
    {
        return m_version_specific_spawn;
    }
    public LinkedListNode<ItemBase> get_node_reference()
    {
        return m_node_ref;
    }
    public ItemType get_item_type()
    {
        return m_item_type;
    }
    public int get_collection_identifier()
    {
        return m_collection_identifier;
    }
    public int get_item_identifier()
    {
        return m_item_identifier;
    }
    public string get_item_descriptor()
    {
        return m_item_descriptor;
    }
    public int get_xp_value()
    {
        return m_xp_value;
    }
    public int get_percent_chance()
    {
        return m_percent_chance;
    }
    public int get_limit()
    {
        return m_limit;
    }
    public bool does_not_spawn_normally()
    {
        return m_does_not_spawn_normally;
    }
    public bool is_bad_effect_item()
    {
        return m_bad_effect_item;
    }
    public virtual void save_game_specific_data(System.IO.BinaryWriter writer)
    {
    }
    public virtual void load_game_specific_data(System.IO.BinaryReader reader)
    {
    }
    #endregion

    #region Member Methods
    public void set_reference(LinkedListNode<ItemBase> nref) { m_node_ref = nref; }

    private bool m_scale_over_time_running = false;
    private bool m_scale_over_time_reset = false;
    private float m_scale_over_time_duration = 1.0f;
    private Vector3 m_scale_over_time_end = Vector3.one;
    private bool m_scaling_canceled = false;
    /// <summary>
    /// Only one scale loop runs per item. A call made while a loop is running stores its target and
    /// duration, sets the reset flag and ends at once. The running loop then restarts its
    /// interpolation from the current scale toward the new target.
    /// </summary>
    protected System.Collections.IEnumerator scale_over_time(Vector3 end, float duration)
    {
        if (m_scale_over_time_running)
        {
            m_scale_over_time_reset = true;
            m_scale_over_time_duration = duration;
            m_scale_over_time_end = end;
            yield break;
        }
        else
        {
            m_scale_over_time_running = true;
            m_scale_over_time_duration = duration;
            m_scale_over_time_end = end;
        }

        Vector3 start = transform.localScale;
        // The step rate is computed once here. For example, a duration of 0.5 gives 2, so t rises
        // by twice the real frame time each frame.
        float inverse_scale_duration = 1.0f / m_scale_over_time_duration;
        float t = 0.0f;
        while (t < 1.0f)
        {
            yield return new WaitForEndOfFrame();

            // A cancel stops the loop before the next scale write. Both flags are then cleared
            // below, so a later call can start a new loop.
            if (m_scaling_canceled)
            { break; }

            if (m_scale_over_time_reset)
            {
                m_scale_over_time_reset = false;
                start = transform.localScale;
                t = 0.0f;
            }
            // The lerp uses t before the increment below, so each frame applies the progress
            // reached by the previous frame.
            transform.localScale = Vector3.Lerp(start, m_scale_over_time_end, t);
            // Real (unscaled) delta time is used, so the scaling continues at the same speed
            // whatever the game's time scale is.
            t += GameBase.get_real_delta_time() * inverse_scale_duration;
        }

        m_scaling_canceled = false;
        m_scale_over_time_running = false;
    }
    #endregion

    #region Protected Virtual Functions
    /// <summary>
    /// Clears redeemability first. DESTROY_ON_COLLECTION and REMOVE_FROM_SPAWNER both call the
    /// spawner, and the second argument is true only for DESTROY_ON_COLLECTION. The base version
    /// does not read wait or collect_source.
    /// </summary>
    public virtual void resolve_object(bool wait, ItemCollectSource collect_source = ItemCollectSource.Bucket)
    {
        m_can_be_redeemed = false;
        if (m_destruction_behavior < DestroyBehavior.DO_NOTHING)
        {
            SpawnerBase.get_instance().destroy_object(this, !(m_destruction_behavior == DestroyBehavior.REMOVE_FROM_SPAWNER));
        }
    }
    #endregion

    #region Public Virtual Functions
    public void set_destruction_behavior(DestroyBehavior behavior) { m_destruction_behavior = behavior; }
    public DestroyBehavior get_destruction_behavior() { return m_destruction_behavior; }
    public abstract bool can_be_collected();
    public void set_can_be_redeemed(bool can_be_redeemed) { m_can_be_redeemed = can_be_redeemed; }
    public virtual bool can_spawn() { return true; }
    #endregion
}


#endregion
