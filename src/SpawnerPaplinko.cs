using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using UnityEngine;
using System;

public class SpawnerPaplinko : SpawnerBase
{
    // the delegate being used for prize collection
    public delegate void PrizeCollectedDelegate(CollectionSet collection_set, Prize prize, CollectionSetManager.RarityTypes types, int bucket);
    public event PrizeCollectedDelegate on_prize_collected_event;

    // the delegate being used when a ball enters a bucket
    public delegate void OnBallEnterBucketDelegate(ItemBase item_in_bucket, GameObject bucket, GameObject ball);
    public event OnBallEnterBucketDelegate on_ball_enter_bucket_event;

    // called when the paplinko needs to update a consumable count
    public event Action<PaplinkoBallBase> on_consumable_spawned_event;

    // called when a consumable is destroyed
    public event Action on_consumable_collected_event;

    // called when a ball gets destroyed by a bucket
    public event Action<GameObject> on_ball_redeemed_event;

    // called when the bucket is cleared for any reason
    public event Action<int> on_bucket_cleared_event;

    // called when the ball enters a bucket with nothing in it
    public event Action on_empty_bucket_hit_event;

    // called when a ball leaves a bucket
    public event Action<GameObject> on_ball_exit_bucket_event;

    // arrays of items that can be spawned
    [SerializeField]
    ItemBase[] m_prizes_normal;

    // currency items
    [SerializeField]
    ItemBase[] m_currency_normal;

    // puzzle pieces: Only 1 at a time can spawn
    [SerializeField]
    ItemBase[] m_puzzle_pieces;

    // bonus items
    [SerializeField]
    ItemBase[] m_special_items;

    // parent for consumables
    [SerializeField]
    Transform m_consumable_parent;

    // inactive parent of the pooled balls
    [SerializeField]
    Transform m_pooled_consumable_parent;

    // locations where items can spawn
    [SerializeField]
    Bucket[] m_spawning_locations;

    // where the items spawn in its parent slot
    [SerializeField]
    Vector3 m_spawning_displacement;

    // max of each type at a time
    [SerializeField]
    int m_max_num_of_prizes = 5;

    [SerializeField]
    int m_max_num_of_puzzle_pieces = 1;

    [SerializeField]
    int m_max_num_of_special_items = 5;

    // max number of balls shown at once
    [SerializeField]
    int m_max_consumables = 10;

    [SerializeField]
    GameObject m_shield_prefab;

    // the current amount of consumables in the scene
    int m_current_consumables = 0;

    // the consumable spawning is paused if the player has zero consumables
    bool m_consumable_spawning_paused = false;

    // pools
    GameObjectPool m_ball_pool;

    // reference to manager for the balls
    PaplinkoManager m_paplinko_manager = null;

    // used for copy/paste saving/loading
    bool m_has_loaded = false;

    // reference for available place to spawn
    List<int> m_available_spawning_indexes = new List<int>();

    public static SpawnerPaplinko get_instance_paplinko()
    {
        // Null when the shared spawner instance is a different SpawnerBase type.
        return SpawnerBase.get_instance() as SpawnerPaplinko;
    }

    public void init(PaplinkoManager paplinko_manager)
    {
        base.init();

        m_paplinko_manager = paplinko_manager;

        // use a game object per spawn because it's a collection of items
        m_use_game_object_for_spawning = true;

        // we only have so many places to spawn
        m_max_num_of_spawns = m_spawning_locations.Length;

        // setup the available spawn indexes
        for (int i = 0; i < m_spawning_locations.Length; ++i)
        {
            // Every bucket starts free. Spawning removes an index and clear_bucket adds it back.
            m_available_spawning_indexes.Add(i);
        }

        // s et the types of prizes
        m_spawnable_items[(int)ItemBase.ItemType.ITEM_CURRENCY] = m_currency_normal;
        m_spawnable_items[(int)ItemBase.ItemType.ITEM_PRIZE] = m_prizes_normal;
        m_spawnable_items[(int)ItemBase.ItemType.ITEM_PUZZLE] = m_puzzle_pieces;
        m_spawnable_items[(int)ItemBase.ItemType.ITEM_BONUS] = m_special_items;

        // set max amount of items
        m_max_item_count[(int)ItemBase.ItemType.ITEM_CURRENCY] = m_max_num_of_spawns;
        m_max_item_count[(int)ItemBase.ItemType.ITEM_PRIZE] = m_max_num_of_prizes;
        m_max_item_count[(int)ItemBase.ItemType.ITEM_PUZZLE] = m_max_num_of_puzzle_pieces;
        m_max_item_count[(int)ItemBase.ItemType.ITEM_BONUS] = m_max_num_of_special_items;

        post_init();
    }

    public void add_item_to_spawnable_items_array(ItemBase.ItemType item_type, ItemBase[] items)
    {
        if (item_type != ItemBase.ItemType.ITEM_NONE)
        {
            // Appends the new items after the existing ones. For example 3 existing and 2 new give
            // a 5-item array with the new ones at indexes 3 and 4.
            ItemBase[] container = new ItemBase[m_spawnable_items[(int)item_type].Length + items.Length];
            int count = 0;
            for (int i = 0; i < m_spawnable_items[(int)item_type].Length; ++i)
            {
                container[count] = m_spawnable_items[(int)item_type][i];
                ++count;
            }

            for (int i = 0; i < items.Length; ++i)
            {
                container[count] = items[i];
                ++count;
            }

            m_spawnable_items[(int)item_type] = container;
        }
    }

    // repopulate the pooled ball i.e. with abilities
    public void populate_ball_pool()
    {
        if (m_paplinko_manager != null)
        {
            // refresh the pool with the new ball
            if (m_ball_pool != null)
            {
                m_ball_pool.repopulate(m_paplinko_manager.get_current_prefab());
            }
            else
            {
                m_ball_pool = gameObject.AddComponent(typeof(GameObjectPool)) as GameObjectPool;
                // The pool holds 15 balls, and the pooled ones sit under the inactive parent.
                m_ball_pool.init(15, 15, m_paplinko_manager.get_current_prefab(), m_pooled_consumable_parent);
            }
        }
    }

    public PaplinkoBallBase spawn_consumable(Vector3 position, bool set_has_dropped)
    {
        return spawn_consumable(position, true, false, set_has_dropped);
    }

    public PaplinkoBallBase spawn_consumable(Vector3 position, bool decrement_consumable, bool ignore_can_spawn, bool set_has_dropped)
    {
        GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
        Player player = Player.get_instance();
        if (player && m_paplinko_manager)
        {
            // get our ball from the pool
            if (ignore_can_spawn || (!m_consumable_spawning_paused &&
                game_paplinko &&
                game_paplinko.can_spawn_consumable() &&
                m_current_consumables < m_max_consumables &&
                (!decrement_consumable || player.has_consumables())))
            {
                PaplinkoBallBase ball = m_ball_pool.get_component<PaplinkoBallBase>();
                ball.transform.parent = m_consumable_parent;
                ball.transform.position = position;

                // increment the amount of consumables in the scene
                m_current_consumables++;

                // decrement the amount of consumables the player has
                if (decrement_consumable)
                {
                    player.decrement_current_consumable(1);
                }

                // Listeners run before ball.init(), so they see the ball before it is reset for
                // this drop.
                if (on_consumable_spawned_event != null)
                {
                    on_consumable_spawned_event.Invoke(ball);
                }

                ball.init();

                // The collider is on only for balls that count as already dropped. Others wait for
                // their drop to turn it on.
                ball.set_collider_enabled(set_has_dropped);
                ball.register_on_trigger_enter_delegate(on_ball_enter_bucket);
                ball.register_on_trigger_exit_delegate(on_ball_leave_bucket);

                if (set_has_dropped)
                {
                    ball.set_has_dropped();
                }

                return ball;
            }
        }
        // Reached whenever no ball was spawned. The sound plays only when the player has run out.
        if (player != null && player.has_consumables() == false)
        {
            SoundManagerPaplinko.play_sound_static(SoundItemPaplinko.SoundEnum.SOUND_NO_CONSUMABLES);
        }

        // no ball spawned, it's hit the max count
        return null;
    }

    // intialize the object based on where it is in the scene heirarchy 
    // i.e. if the prize object is a child of a bucket
    protected override void init_item_base(LinkedListNode<ItemBase> nref, ItemBase item_base)
    {
        // An item is linked only if its direct parent is a bucket. Items spawned elsewhere keep
        // their node but get no bucket index.
        int i = 0;
        for (; i < m_spawning_locations.Length; ++i)
        {
            if (m_spawning_locations[i].transform == item_base.transform.parent)
            {
                break;
            }
        }
        if (i < m_spawning_locations.Length)
        {
            // Assumes every item placed in a bucket is an ItemPaplinko.
            ItemPaplinko item = item_base as ItemPaplinko;

            // update and initialize the item
            m_spawning_locations[i].update_item(item_base);
            item.init(nref, i);

            if (item.GetComponent<BonusItem>() != null)
            {
                item.GetComponent<BonusItem>().init(null);
            }
        }
    }

    // check to see if there's a bucket active with a puzzle piece in it
    public bool is_puzzle_piece_spawned()
    {
        // The count tracks puzzle items currently alive, so true means at least one is on the
        // board.
        return (m_spawnable_item_count[(int)ItemBase.ItemType.ITEM_PUZZLE] > 0);
    }

    public void update(GamePaplinko game_paplinko)
    {
    }

    public void set_consumable_spawning_paused(bool paused)
    {
        m_consumable_spawning_paused = paused;
    }

    public override void pause_game_object_simulation(bool pause)
    {
        if (m_consumable_parent)
        {
            // pause the children
            PaplinkoBallBase[] balls = m_consumable_parent.GetComponentsInChildren<PaplinkoBallBase>();
            foreach (PaplinkoBallBase ball in balls)
            {
                ball.pause_simulation(pause);
            }
        }
    }

    public override void hide_game_objects(bool hide)
    {
        // hide the children
        foreach(Transform child in m_consumable_parent)
        {
            // Only objects tagged "Ball" are hidden, along with their direct children's renderers.
            // Deeper children are left as they are.
            if (child.CompareTag("Ball"))
            {
                child.gameObject.GetComponent<Renderer>().enabled = !hide;

                foreach (Transform grandchild in child)
                {
                    Renderer grandchild_renderer = grandchild.gameObject.GetComponent<Renderer>();
                    if (grandchild_renderer != null)
                    {
                        grandchild_renderer.enabled = !hide;
                    }
                }
            }
        }
    }

    // item because of the different types with the different item types
    public void on_ball_enter_bucket(ItemBase item, GameObject bucket, GameObject ball)
    {
        if (on_ball_enter_bucket_event != null)
        {
            on_ball_enter_bucket_event(item, bucket, ball);
        }
    }

    public void on_ball_leave_bucket(GameObject ball)
    {
        if (on_ball_exit_bucket_event != null)
        {
            on_ball_exit_bucket_event(ball);
        }
    }

    public void register_empty_bucket_hit_delegate(Action empty_bucket_hit_delegate)
    {
        on_empty_bucket_hit_event += empty_bucket_hit_delegate;
    }

    // register/unregister a delegate as a consumable is spawned
    public void register_delegate_consumable_spawned(Action<PaplinkoBallBase> consumable_spawned_delegate)
    {
        on_consumable_spawned_event += consumable_spawned_delegate;
    }

    public void unregister_delegate_consumable_spawned(Action<PaplinkoBallBase> consumable_spawned_delegate)
    {
        if (on_consumable_spawned_event != null)
        {
            on_consumable_spawned_event -= consumable_spawned_delegate;
        }
    }

    // register/unregister a delegate as a consumable is destroyed
    public void register_delegate_consumable_collected(Action consumable_collected_delegate)
    {
        on_consumable_collected_event += consumable_collected_delegate;
    }

    public void unregister_delegate_consumable_collected(Action consumable_collected_delegate)
    {
        if (on_consumable_collected_event != null)
        {
            on_consumable_collected_event -= consumable_collected_delegate;
        }
    }

    // register/unregister a delegate as a bucket is cleared
    public void register_delegate_bucket_cleared(Action<int> bucket_cleared_delegate)
    {
        on_bucket_cleared_event += bucket_cleared_delegate;
    }

    public void unregister_delegate_bucket_cleared(Action<int> bucket_cleared_delegate)
    {
        if (on_bucket_cleared_event != null)
        {
            on_bucket_cleared_event -= bucket_cleared_delegate;
        }
    }

    // function for destroying a ball
    // this only functions for single-consumable buckets
    public void destroy_consumable(PaplinkoBallBase consumable, GameObject bucket)
    {
        bool fire_last_ball_collide = false;
        bool decrement_last_ball_score = false;
        if (on_ball_redeemed_event != null)
        {
            on_ball_redeemed_event(consumable.gameObject);
        }

        bool does_let_score_display_on_drop = true;
        // get the item from the bucket
        if (bucket.transform.childCount > 0)
        {
            // going through the list of spawning locations is a bit slow,
            // but it is only once per ball because there are so many other pieces of
            // logic required
            for (int i = 0; i < m_spawning_locations.Length; ++i)
            {
                if (bucket != m_spawning_locations[i].gameObject)
                {
                    continue;
                }

                // resolve the object
                ItemBase item = m_spawning_locations[i].get_item();
                // An item that cannot be collected leaves the ball with nothing collected; the
                // ball is still scored and redeemed below.
                if (item == null || item.can_be_collected() == false)
                {
                    continue;
                }

                if (item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE)
                {
                    if (item.get_item_identifier() == (int)CollectionSetManager.RarityTypes.VERY_RARE)
                    {
                        // With fewer than three balls left on the board, the collected callback is
                        // held back five seconds so the prize reveal can play before any last-ball
                        // handling.
                        if (m_current_consumables < 3)
                        {
                            fire_last_ball_collide = true;
                        }
                        // Very rare prizes are resolved with the flag set, and it is passed to
                        // resolve_object below.
                        decrement_last_ball_score = true;
                    }
                }
                else if (item.get_item_type() == ItemBase.ItemType.ITEM_BONUS)
                {
                    // The bonus item is matched by its object name, so renaming the prefab changes
                    // this behavior.
                    if (item.gameObject.name.Contains("Random"))
                    {
                        if (m_current_consumables < 3)
                        {
                            fire_last_ball_collide = true;
                        }
                    }
                }

                BonusItemMiss miss = item.GetComponent<BonusItemMiss>();
                // A shielded ball destroys the slime and frees the bucket. Otherwise only the
                // failure animation plays and the slime stays in the bucket. A ball already
                // affected by a miss skips this branch.
                if (miss != null && consumable.is_affected_by_miss() == false)
                {
                    if (consumable.does_destroy_slime() == true)
                    {
                        miss.stop_idle_animation();
                        miss.play_miss_destroyed_animation();
                        destroy_object_and_clear_bucket(item, false);

                        GamePaplinko game = GamePaplinko.get_instance_paplinko();
                        if (game != null)
                        {
                            game.miss_destroyed(miss.Type);
                        }
                    }
                    else
                    {
                        miss.play_miss_failed_animation();
                    }
                }
                else
                {
                    // clear the bucket of the item
                    if (item.get_destruction_behavior() < ItemPaplinko.DestroyBehavior.DO_NOTHING)
                    {
                        clear_bucket(i);
                    }

                    // we do this to specifically flip the direction of the bonuses on the left to mke them face the right direction
                    // if this is the right type of powerup
                    if (miss != null)
                    {
                        // Only these bucket indexes get a mirrored scale, so changing the bucket
                        // layout changes which bonuses are flipped.
                        if ((miss.DoesResetMultiplier && i > 2) ||
                            (miss.DoesResetScore && i > 3))
                        {
                            Transform temp_transform = item.transform;
                            temp_transform.localScale = new Vector3(-1f * temp_transform.localScale.x, temp_transform.localScale.y, temp_transform.localScale.z);
                        }
                    }

                    item.resolve_object(decrement_last_ball_score, ItemBase.ItemCollectSource.Bucket);

                    ItemPaplinko item_paplinko = item as ItemPaplinko;
                    if (item_paplinko)
                    {
                        // An item can hide the ball's own score pop-up by returning false here.
                        does_let_score_display_on_drop = item_paplinko.get_does_let_score_display_on_collect();

                        if (item_paplinko.get_item_type() == ItemBase.ItemType.ITEM_CURRENCY)
                        {
                            SoundManagerPaplinko.play_sound_static(consumable.get_currency_collected_sound());
                        }
                    }
                }

                // Only one bucket can match, so the loop ends after the first hit whether or not
                // something was collected.
                break;
            }
        }

        // update the coin value and display text
        if (does_let_score_display_on_drop)
        {
            GameUIManagerPaplinko game_ui_manager = GameUIManagerPaplinko.get_instance_paplinko();
            GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();

            int temp_score = consumable.get_ball_score();
            if (game_paplinko != null)
            {
                game_paplinko.add_to_score(temp_score, false);
            }

            if (game_ui_manager != null)
            {
                game_ui_manager.display_text_pop_up(
                    "+" + temp_score,
                    PopUpManager.FontColors.GREEN,
                    consumable.transform.position,
                    PopUpDescriptions.PopUpMotions.BOUNCE_TOP_RIGHT,
                    PopUpDescriptions.PopUpMotions.GOTO_DESTINATION,
                    PopUpDescriptions.DestinationLocations.SCORE,
                    pop_up_complete);
            }
        }

        // Marked before the collected callback fires, so listeners already see the ball as
        // redeemed.
        consumable.set_has_been_redeemed();

        // perform a callback afterwards
        if (on_consumable_collected_event != null)
        {
            if (!fire_last_ball_collide)
            {
                on_consumable_collected_event();
            }
            else
            {
                StartCoroutine(wait_to_fire_last_consumable_collected());
            }
        }

        // Unregistered before the shrink so the fading ball cannot trigger bucket enter or exit
        // events again.
        consumable.unregister_on_trigger_enter_delegate(on_ball_enter_bucket);
        consumable.unregister_on_trigger_exit_delegate(on_ball_leave_bucket);

        // start the srinking callback
        StartCoroutine(shrink_and_return_to_pool(consumable, 0.25f, 0.05f));
    }

    public void return_ball_to_pool(PaplinkoBallBase paplinko_ball)
    {
        paplinko_ball.unregister_on_trigger_enter_delegate(on_ball_enter_bucket);
        paplinko_ball.unregister_on_trigger_exit_delegate(on_ball_leave_bucket);
        return_to_pool(paplinko_ball);
    }

    void pop_up_complete()
    {
        // update the game's score display if we go there
        GamePaplinko game_paplinko = GamePaplinko.get_instance_paplinko();
        if (game_paplinko != null)
        {
            game_paplinko.update_score_display();
        }
    }

    IEnumerator wait_to_fire_last_consumable_collected()
    {
        yield return new WaitForSeconds(5f);
        if (on_consumable_collected_event != null)
        {
            on_consumable_collected_event();
        }
    }

    // return the ball to the pool
    IEnumerator shrink_and_return_to_pool(PaplinkoBallBase ball, float time, float end_scale_scalar)
    {
        float t = 0f;
        Vector3 start_scale = ball.transform.localScale;
        Vector3 end_scale = start_scale * end_scale_scalar;

        float inv_time = 1 / time;

        // lerp the scale of the gameobject down
        while (t < 1f && ball != null)
        {
            ball.transform.localScale = Vector3.Lerp(start_scale, end_scale, t);

            yield return new WaitForEndOfFrame();
            // t grows by deltaTime / time per frame, so it reaches 1 after about `time` seconds. A
            // zero time would make inv_time infinite and end the loop after one frame.
            t += Time.deltaTime * inv_time;
        }

        // return the object to the pool
        return_to_pool(ball);
    }

    // function to manage the internal accounting for the balls
    void return_to_pool(PaplinkoBallBase ball)
    {
        // decrement the amount of consumables in the scene
        --m_current_consumables;

        // reset the ball
        ball.reset();

        // attempt to return the ball to the pool, or delete it if it can't be returned
        if (m_ball_pool.is_object_prefab_instance(ball))
        {
            m_ball_pool.return_object(ball);
        }
        else
        {
            GameObject.Destroy(ball.gameObject);
        }
    }

    IEnumerator shrink_and_destroy(GameObject obj, float time, float end_scale_scalar)
    {
        float t = 0f;
        Vector3 start_scale = obj.transform.localScale;
        Vector3 end_scale = start_scale * end_scale_scalar;

        float inv_time = 1 / time;

        // lerp the scale of the gameobject down
        while (t < 1f && obj != null)
        {
            obj.transform.localScale = Vector3.Lerp(start_scale, end_scale, t);

            yield return new WaitForEndOfFrame();
            t += Time.deltaTime * inv_time;
        }

        GameObject.Destroy(obj);
    }

    /// <summary>
    /// A function to destroy all the items of the chosen types
    /// </summary>
    /// <param name="destroy_currency">bool arguement for if currency items should be destroyed</param>
    /// <param name="destroy_special_gems">bool arguement for if bonus items should be destroyed</param>
    /// <param name="destroy_prizes">bool arguement for if prizes should be destroyed</param>
    /// <param name="destroy_puzzle_pieces">bool arguement for if puzzle pieces should be destroyed</param>
    public void destroy_all(bool destroy_currency, bool destroy_special_gems, bool destroy_prizes, bool destroy_puzzle_pieces)
    {
        LinkedList<ItemBase> temp_list = new LinkedList<ItemBase>();
        // The counts are rebuilt from scratch, counting only the items that survive.
        m_current_spawns = 0;

        // reset the item counts
        for (int i = 0; i < m_spawnable_item_count.Length; ++i)
        {
            m_spawnable_item_count[i] = 0;
        }

        // go through each item and destroy it
        foreach (ItemBase item in m_instantiated_objects)
        {
            ItemBase.ItemType item_type = item.get_item_type();
            if (item_type == ItemBase.ItemType.ITEM_CURRENCY && destroy_currency == false ||
                item_type == ItemBase.ItemType.ITEM_PRIZE && destroy_prizes == false ||
                item_type == ItemBase.ItemType.ITEM_PUZZLE && destroy_puzzle_pieces == false ||
                item_type == ItemBase.ItemType.ITEM_BONUS && destroy_special_gems == false)
            {
                // Each surviving item is relinked to its node in the new list, since the old list
                // is replaced below.
                item.set_reference(temp_list.AddLast(item));

                // increment the spawn count
                ++m_current_spawns;

                // increment spawn count for this item type
                ++m_spawnable_item_count[(int)item_type];
            }
            else
            {
                // The bucket is cleared before the object is destroyed, so prize listeners can
                // still read the item.
                clear_bucket_with_item(item);
                GameObject.Destroy(item.gameObject);
            }
        }

        // save the items we didn't destroy
        m_instantiated_objects = temp_list;
    }

    public void collect_all_no_miss_penalty()
    {
        // clear each bucket and resolve any items contained in them
        for (int i = 0; i < m_spawning_locations.Length; ++i)
        {
            ItemBase item = m_spawning_locations[i].get_item();
            // Items that cannot be collected stay in their bucket. Slimes are destroyed instead of
            // collected, so no miss penalty applies.
            if (item && item.can_be_collected())
            {
                BonusItemMiss miss = item.GetComponent<BonusItemMiss>();
                if (miss == null)
                {
                    clear_bucket(i);
                    item.resolve_object(false, ItemBase.ItemCollectSource.Bucket);
                }
                else
                {
                    miss.stop_idle_animation();
                    miss.play_miss_destroyed_animation();
                    destroy_object_and_clear_bucket(item, false);

                    GamePaplinko game = GamePaplinko.get_instance_paplinko();
                    if (game != null)
                    {
                        game.miss_destroyed(miss.Type);
                    }
                }
            }
        }
    }

    public void destroy_object_and_clear_bucket(ItemBase item, bool destroy)
    {
        clear_bucket_with_item(item);
        destroy_object(item, destroy);
    }

    void clear_bucket_with_item(ItemBase item)
    {
        for (int j = 0; j < m_spawning_locations.Length; ++j)
        {
            // clear the bucket of the item
            foreach (Transform child in m_spawning_locations[j].transform)
            {
                // Matches only direct children of a bucket.
                if (child.gameObject == item.gameObject)
                {
                    clear_bucket(j);
                }
            }
        }
    }

    public void clear_bucket_of_slimes()
    {
        for (int i = 0; i < m_spawning_locations.Length; ++i)
        {
            ItemBase item = m_spawning_locations[i].get_item();
            if (item && item.can_be_collected())
            {
                BonusItemMiss miss = item.GetComponent<BonusItemMiss>();
                if (miss != null)
                {
                    miss.stop_idle_animation();
                    miss.play_miss_destroyed_animation();
                    destroy_object_and_clear_bucket(item, false);

                    GamePaplinko game = GamePaplinko.get_instance_paplinko();
                    if (game != null)
                    {
                        game.miss_destroyed(miss.Type);
                    }
                }
            }
        }
    }

    void clear_bucket(int index)
    {
        ItemBase item = m_spawning_locations[index].get_item();

        // check to see if we need to alert the game that we've collected a prize
        if (item != null && item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE && on_prize_collected_event != null)
        {
            CollectionSet set = null;
            Prize prize = null;

            CollectionSetManager collection_set_manager = CollectionSetManager.get_instance();
            if (collection_set_manager != null)
            {
                set = collection_set_manager.find_collection_set(item.get_collection_identifier());
                if (set != null)
                {
                    prize = set.find_prize_with_rarity((CollectionSetManager.RarityTypes)item.get_item_identifier());
                }
            }

            // For prizes the item id doubles as the rarity. set and prize stay null when the
            // collection manager or the set is not found.
            on_prize_collected_event(set, prize, (CollectionSetManager.RarityTypes)item.get_item_identifier(), index);
        }

        // clear the item from the bucket
        m_spawning_locations[index].update_item(null);
        // The bucket goes back into the random spawn choices as soon as it is cleared.
        m_available_spawning_indexes.Add(index);

        if (on_bucket_cleared_event != null)
        {
            on_bucket_cleared_event(index);
        }
    }

    public void collect_item_in_bucket(int index)
    {
        ItemBase item = m_spawning_locations[index].get_item();
        // The bucket is cleared before resolving, so prize listeners fire first. Only very rare
        // prizes resolve with the flag set, as in destroy_consumable.
        clear_bucket(index);

        if (item != null && item.get_item_type() == ItemBase.ItemType.ITEM_PRIZE &&
            item.get_item_identifier() == (int)CollectionSetManager.RarityTypes.VERY_RARE)
        {
            item.resolve_object(true, ItemBase.ItemCollectSource.Bucket);
        }
        else if (item != null)
        {
            item.resolve_object(false, ItemBase.ItemCollectSource.Bucket);
        }
    }

#region file_saving_and_loading
    // FORMAT (version 1)
    //
    // base class information
    // item information * ???
    //
    // paplinko 
    // balls in buckets * 15

    protected override void save_to_file(int scene_number)
    {
        // A scene that never ran load_from_file keeps the flag false, and then the previous save
        // file is left untouched.
        if (m_has_loaded == false)
            return;

        string documents_path = SpawnerBase.GetDocumentsPath();
        string filename = documents_path + "/save" + scene_number.ToString() + ".dat";

        // delete the old save
        if (File.Exists(filename))
        {
            File.Delete(filename);
        }

        // start binary writer
        BinaryWriter writer = new BinaryWriter(File.Create(filename));

        // version info
        writer.Write(1);

        // BASE CLASS INFORMATION

        // write our items
        // we always write all buckets, even if it's empty (write's -1 for bucket empty)
        for (int i = 0; i < m_spawning_locations.Length; ++i)
        {
            ItemBase item = m_spawning_locations[i].get_item();
            if (item)
            {
                // Each bucket record is the item type, then the collection id only for types that
                // use one, then the item id. load_from_file reads the same order and must stay in
                // step with it.
                writer.Write((int)item.get_item_type());
                // Only prizes carry a collection id (see does_item_type_use_collection_id). Adding
                // another type there changes the record size on both sides.
                if (does_item_type_use_collection_id(item.get_item_type()) == true)
                {
                    writer.Write(item.get_collection_identifier());
                }
                writer.Write(item.get_item_identifier());
            }
            else
            {
                // just store that this bucket was empty
                writer.Write((int)ItemBase.ItemType.ITEM_NONE);
            }
        }

        writer.Close();

        // PAPLINKO SPECIFIC INFORMATION

        // save the buckets that balls are in
        // first find all active buckets
        m_consumable_parent.gameObject.SetActive(true);
        PaplinkoBallBase[] balls = m_consumable_parent.gameObject.GetComponentsInChildren<PaplinkoBallBase>();

        int[] active_buckets = new int[m_spawning_locations.Length];
        for (int i = 0; i < m_spawning_locations.Length; ++i)
        {
            active_buckets[i] = 0;
        }


        StringBuilder string_builder = new StringBuilder();
        // then go through each ball and see if any of de buckets line up
        foreach (PaplinkoBallBase ball in balls)
        {
            GameObject bucket = ball.get_bucket_currently_in();
            if (bucket != null)
            {
                for (int i = 0; i < m_spawning_locations.Length; ++i)
                {
                    if (m_spawning_locations[i].gameObject == bucket)
                    {
                        if (ball.does_destroy_slime() == true)
                        {
                            // Each ball is written as "bucket:shield:score,". A ball that destroys
                            // slimes is written with shield flag 1.
                            string_builder.Append(i.ToString() + ":1:" + ball.get_ball_score() + ",");
                        }
                        else if (ball.is_affected_by_miss() == true)
                        {
                            // indicates that this is an affected ball
                            string_builder.Append(i.ToString() + ":0:0,");
                        }
                        else
                        {
                            string_builder.Append(i.ToString() + ":0:" + ball.get_ball_score() + ",");
                        }
                        // A ball can sit in only one bucket, so the search stops at the first
                        // match.
                        break;
                    }
                }
            }
        }

        string location_data = string_builder.ToString();

        // save the buckets receptively
        SaveSystem.SetString("SP::bucket_has_ball", location_data);
    }

    // the return maps to read in to make sure we're reading it all in correctly
    protected override void load_from_file(int scene_number)
    {
        string documents_path = SpawnerBase.GetDocumentsPath();
        string filename = documents_path + "/save" + scene_number.ToString() + ".dat";

        // make sure the file path exists
        if (File.Exists(filename) == false)
        {
            m_has_loaded = true;
            return;
        }

        // open the file
        try
        {
            BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open));

            // get our version number
            int version_num = reader.ReadInt32();
            if (version_num != 1)
            {
                reader.Close();
                m_has_loaded = true;
                return;
            }

            // load the items in the buckets that could spawn something
            for (int i = 0; i < m_spawning_locations.Length; ++i)
            {
                int item_type = reader.ReadInt32();

                // see if the item type was -1, which means the bucket was empty 
                if (item_type == (int)ItemBase.ItemType.ITEM_NONE)
                {
                    continue;
                }

                // read in the collection id
                int collection_id;
                if (does_item_type_use_collection_id((ItemBase.ItemType)item_type) == true)
                {
                    collection_id = reader.ReadInt32();
                }
                else
                {
                    collection_id = 0;
                }

                // read in the item id
                int item_id = reader.ReadInt32();

                // check to make sure we're in the right bounds of the array
                if (MathHelper.within(item_type, 0, (int)ItemBase.ItemType.ITEM_TYPE_COUNT) == false)
                {
                    break;
                }

                // find the corresponding item
                foreach (ItemBase temp_item in m_spawnable_items[item_type])
                {
                    if ((does_item_type_use_collection_id((ItemBase.ItemType)item_type) ? temp_item.is_correct_item((ItemBase.ItemType)item_type, collection_id, item_id) : temp_item.is_correct_item((ItemBase.ItemType)item_type, item_id)) == true)
                    {
                        // create the object and add it to the bucket
                        // setting it as the child of the bucket so that the bucket is cleared when the prize object is destroyed
                        create_object(temp_item, get_item_spawn_location((ItemBase.ItemType)item_type), m_spawning_locations[i].gameObject, false);

                        // remove the spot that can spawn from the list
                        m_available_spawning_indexes.Remove(i);

                        break;
                    }
                }
            }

            reader.Close();
        }
        catch (System.Exception)
        {
        }

        // PAPLINKO SPECIFIC
        string saved_ball_data = SaveSystem.GetString("SP::bucket_has_ball", string.Empty);
        // check to see if it's a list or not
        if (saved_ball_data.IndexOf(',') >= 0)
        {
            // it's a list
            string[] entries = saved_ball_data.Split(',');

            // Splitting on the trailing comma leaves a final empty entry, which the length check
            // below skips.
            foreach (string entry in entries)
            {
                string[] data = entry.Split(':');

                if (data.Length != 3)
                {
                    continue;
                }

                int bucket = -1;
                int score = 0;
                if (!int.TryParse(data[0], out bucket))
                {
                    continue;
                }

                if (!int.TryParse(data[2], out score))
                {
                    continue;
                }

                // The middle field "1" marks a ball that carries a shield. The score field
                // restores the points the ball gives when redeemed.
                create_ball(bucket, data[1] == "1", score);
            }
        }
        else
        {
            // the old copy/paste
            for (int i = 0; i < saved_ball_data.Length; i++)
            {
                // 'o' represents an empty bucket
                if (saved_ball_data[i] != 'o')
                {
                    create_ball(i, saved_ball_data[i] == '1', 0);
                }
            }
        }
        // do it last, so we don't see balls falling
        m_has_loaded = true;
    }

    protected void create_ball(int bucket, bool has_shield, int score)
    {
        // Spawns without taking a ball from the player and ignores the pause, the max count and
        // the game's spawn check, so a restored ball always appears even at zero consumables.
        PaplinkoBallBase ball = spawn_consumable(m_spawning_locations[bucket].transform.position + Vector3.up, false, true, true);
        // Frozen at once so the restored ball stays resting in its bucket instead of falling
        // through the board again.
        ball.pause_simulation(true);
        ball.set_ball_score(score);
        if (m_shield_prefab != null && has_shield)
        {
            GameObject shield = Instantiate(m_shield_prefab) as GameObject;
            shield.transform.parent = ball.transform;
            shield.transform.localPosition = new Vector3(0f, 0f, 0.05f);
            ball.set_affected_by_miss(false);
            ball.set_destroy_slime(true);
        }
    }

    /// <summary>
    /// Reads the save file without creating any objects and stops at the first puzzle record.
    /// </summary>
    public bool is_puzzle_piece_in_scene(int scene_number)
    {
        // based off the load_from_file function
        string documents_path = SpawnerBase.GetDocumentsPath();
        string filename = documents_path + "/save" + scene_number.ToString() + ".dat";

        // make sure the file path exists
        if (File.Exists(filename) == false)
        {
            return false;
        }

        // open the file
        try
        {
            BinaryReader reader = new BinaryReader(File.Open(filename, FileMode.Open));

            // get our version number
            int version_num = reader.ReadInt32();
            if (version_num != 1)
            {
                reader.Close();
                return false;
            }

            // load the items in the buckets that could spawn something
            int num_of_spawning_locations = m_spawning_locations.Length;
            for (int i = 0; i < num_of_spawning_locations; ++i)
            {
                ItemBase.ItemType item_type = (ItemBase.ItemType)reader.ReadInt32();

                // an empty bucket is stored as a single -1
                if (item_type == ItemBase.ItemType.ITEM_NONE)
                {
                    continue;
                }

                if (item_type == ItemBase.ItemType.ITEM_PUZZLE)
                {
                    reader.Close();
                    return true;
                }

                if (item_type == ItemBase.ItemType.ITEM_PRIZE)
                {
                    reader.ReadInt32();
                }

                reader.ReadInt32();
            }

            reader.Close();
        }
        catch (System.Exception)
        {
        }

        return false;
    }
#endregion


    // accessors 
    public int get_current_consumables()
    {
        return m_current_consumables;
    }

    public GameObject get_consumable_parent()
    {
        return m_consumable_parent.gameObject;
    }

    protected override int get_count_of_non_counted_items()
    {
        return 0;
    }

    protected override Vector3 get_item_spawn_location(ItemBase.ItemType item_type)
    {
        return m_spawning_displacement;
    }

    protected override GameObject get_item_spawn_parent(ItemBase.ItemType item_type)
    {
        // get one of the buckets to spawn in
        if (m_available_spawning_indexes.Count > 0)
        {
            // Picks a free bucket at random and removes it, so two items never share a bucket.
            // Returns null when every bucket is taken.
            int rand_index = UnityEngine.Random.Range(0, m_available_spawning_indexes.Count);
            int bucket_index = m_available_spawning_indexes[rand_index];

            // remove the bucket from being spawned in again
            m_available_spawning_indexes.Remove(bucket_index);

            return m_spawning_locations[bucket_index].gameObject;
        }
        else
        {
            // every bucket is full, don't spawn in again
            return null;
        }
    }

    public GameObject get_item_spawn_parent(int idx)
    {
        // if the value is in the available buckets
        if (m_available_spawning_indexes.Exists(i => i == idx))
        {
            m_available_spawning_indexes.Remove(idx);

            return m_spawning_locations[idx].gameObject;
        }

        // idx deemed invalid
        return gameObject;
    }

    public Bucket get_bucket(int index)
    {
        return m_spawning_locations[index];
    }

    public int get_bucket_index_from_transform(Transform transform)
    {
        // for loop to save encapsulation
        int index = 0;

        foreach (Bucket temp_bucket in m_spawning_locations)
        {
            if (temp_bucket.transform.Equals(transform))
            {
                return index;
            }

            ++index;
        }

        // Returns -1 when the transform is not one of the buckets.
        return -1;
    }

    /// <summary>
    /// a function for getting a list of spawning locations based on the time of item we want from them
    /// </summary>
    /// <typeparam name="BonusType">The type of object we're looking in spawning locations for</typeparam>
    /// <returns>GameObject[] list of the parent game objects</returns>
    public GameObject[] get_spawning_location_parents_by_bonus_type<BonusType>() where BonusType : Component
    {
        List<GameObject> return_list = new List<GameObject>();
        for (int i = 0; i < m_spawning_locations.Length; ++i)
        {
            ItemBase item = m_spawning_locations[i].get_item();
            if (item && item.GetComponent<BonusType>() != null)
            {
                return_list.Add(m_spawning_locations[i].gameObject);
            }
        }
        return return_list.ToArray();
    }

    protected override bool does_item_type_use_collection_id(ItemBase.ItemType item_type)
    {
        return item_type == ItemBase.ItemType.ITEM_PRIZE;
    }

    public bool is_bucket_empty(GameObject bucket)
    {
        // Looks for a ball resting in the bucket, not an item.
        foreach(Transform child in m_consumable_parent)
        {
            PaplinkoBallBase ball = child.GetComponent<PaplinkoBallBase>();
            if (ball.get_bucket_currently_in() == bucket)
            {
                return false;
            }
        }

        return true;
    }
}
