/*
 * Places stoppers on empty miss buckets and puts back placed stoppers after a load. Pickups add to
 * a shared count of stored stoppers, and only one item at a time runs the placement coroutine.
 * Each frame, that coroutine tries a bucket until both the count and the saved bucket list are
 * used up, then destroys its own object. Static save and load record the stored count plus each
 * active stopper's bucket index and hit count. Loading also spawns a loader from resources to
 * resume placement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class BonusItemStopper : BonusItem 
{
	protected const string STOPPER_ASSET_PATH = "StopperLoader";

	[SerializeField] private GameObject m_stopper_prefab;

	/// <summary>
	/// Static state is shared by every stopper item, so the count and the coroutine flag outlive
	/// the pickups that are destroyed.
	/// </summary>
	private static int s_num_stored_stoppers = 0;
	private static List<GameObject> s_active_stoppers = new List<GameObject>();
	/// <summary>
	/// Entries of the form index:hits waiting to be placed again after a load; set to null once all
	/// are consumed.
	/// </summary>
	private static List<string> s_saved_buckets = null;
	private static bool s_coroutine_running = false;
	private bool m_runs_placement = false;

	private void OnDestroy()
	{
		// A destroyed item no longer runs the placement coroutine, so another item may start it.
		if (m_runs_placement == true)
		{
			m_runs_placement = false;
			s_coroutine_running = false;
		}
	}

	protected override void activate_bonus_logic()
	{
		// When the count is negative, the pickup only raises it and removes itself without
		// starting placement.
		if (s_num_stored_stoppers < 0)
		{
			m_bonus_active = true;

			GetComponent<Renderer>().enabled = false;
			foreach (Transform child in transform)
			{
				if (child != null)
				{
					child.gameObject.SetActive(false);
				}
			}

			s_num_stored_stoppers++;
			Destroy(gameObject);
			return;
		}

		s_num_stored_stoppers++;

		// A pickup made while placement is already running only adds to the count and destroys
		// itself; the running coroutine places its stopper.
		if (s_coroutine_running == false)
		{
			StartCoroutine(active_bonus_coroutine());

			m_bonus_active = true;

			GetComponent<Renderer>().enabled = false;
			foreach (Transform child in transform)
			{
				if (child != null)
				{
					child.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			// delete this bonus item.
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Candidates are the spawner's miss buckets minus any that already hold a Stopper child and
	/// any that are not empty; returns null when none remain.
	/// </summary>
	GameObject get_bucket_to_stop()
	{
		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		if (spawner_paplinko == null)
		{
			return null;
		}

		GameObject[] all_buckets = spawner_paplinko.get_spawning_location_parents_by_bonus_type<BonusItemMiss>();
		all_buckets = remove_already_stopped(all_buckets);
		all_buckets = remove_occupied(all_buckets);

		return get_random_bucket(all_buckets);
	}

	GameObject[] remove_already_stopped(GameObject[] buckets)
	{
		List<GameObject> new_buckets = new List<GameObject>(buckets);
		for (int i = 0; i < buckets.Length; i++)
		{
			foreach (Transform child in buckets[i].transform)
			{
				if (child.gameObject.GetComponent<Stopper>() != null)
				{
					new_buckets.Remove(buckets[i]);
				}
			}
		}

		return new_buckets.ToArray();
	}

	GameObject[] remove_occupied(GameObject[] buckets)
	{
		List<GameObject> new_buckets = new List<GameObject>(buckets);

		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		if (spawner_paplinko != null)
		{
			for (int i = 0; i < buckets.Length; i++)
			{
				if (spawner_paplinko.is_bucket_empty(buckets[i]) == false)
				{
					new_buckets.Remove(buckets[i]);
				}
			}
		}

		return new_buckets.ToArray();
	}

	GameObject get_random_bucket(GameObject[] buckets)
	{
		if (buckets.Length <= 0)
		{
			return null;
		}

		return buckets[Random.Range(0, buckets.Length)];
	}

	/// <summary>
	/// Saved entries are consumed from the front, one per call. A parsed entry yields its bucket
	/// and puts its hit count in num_hits; the other paths return a freshly chosen bucket instead.
	/// </summary>
	GameObject get_old_bucket_else_new(out int num_hits)
	{
		num_hits = -1;

		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		if (spawner_paplinko == null)
		{
			return null;
		}

		GameObject fallback_bucket = get_bucket_to_stop();

		if (s_saved_buckets == null)
		{
			return fallback_bucket;
		}

		if (s_saved_buckets.Count == 0)
		{
			s_saved_buckets = null;
			return fallback_bucket;
		}

		string string_key = s_saved_buckets[0];
		string[] splits = string_key.Split(new char[] { ':' });

		if (splits.Length != 2)
		{
			// invalid key
			return fallback_bucket;
		}

		s_saved_buckets.RemoveAt(0);

		if (s_saved_buckets.Count == 0)
		{
			s_saved_buckets = null;
		}

		int bucket_index = 0;
		if (int.TryParse(splits[0], out bucket_index) == false)
		{
			return fallback_bucket;
		}
		if (int.TryParse(splits[1], out num_hits) == false)
		{
			return fallback_bucket;
		}


		Bucket bucket = spawner_paplinko.get_bucket(bucket_index);
		if (bucket == null)
		{
			return fallback_bucket;
		}

		return bucket.gameObject;
	}

	/// <summary>
	/// Derives the index from the object name: Bucket3 becomes 3 and the method returns 2, so names
	/// are read as 1-based. Returns -1 when there is no Bucket component or the rest of the name is
	/// not a number.
	/// </summary>
	protected int get_bucket_idx(GameObject bucket_object)
	{
		Bucket bucket = bucket_object.GetComponent<Bucket>();
		if (bucket == null)
		{
			return -1;
		}

		string bucket_name = bucket.gameObject.name;
		int bucket_number = -1;

		bucket_name = bucket_name.Replace("Bucket", string.Empty);
		if (int.TryParse(bucket_name, out bucket_number) == false)
		{
			return -1;
		}

		return (bucket_number - 1);
	}

	/// <summary>
	/// Returns true only for a freshly placed stopper. A restored one with a Stopper script returns
	/// false, so the stored count is not spent on it. Both kinds go into the active list for
	/// saving.
	/// </summary>
	bool try_stop_bucket()
	{
		int hit_count = -1;
		GameObject bucket_to_stop = get_old_bucket_else_new(out hit_count);
		if (bucket_to_stop != null)
		{
			SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
			if (spawner_paplinko == null)
			{
				return false;
			}

			GameObject stopper = Instantiate<GameObject>(m_stopper_prefab);
			stopper.transform.parent = bucket_to_stop.transform;
			stopper.transform.localPosition = new Vector3(0f, 1.75f, -0.1f);
			spawner_paplinko.register_delegate_bucket_cleared(stopper.GetComponent<Stopper>().bucket_cleared);

			Stopper stopper_script = stopper.GetComponent<Stopper>();
			if (stopper_script != null)
			{
				stopper_script.BucketIndex = get_bucket_idx(bucket_to_stop);

				if (hit_count >= 0)
				{
					stopper_script.HitsSoFar = hit_count;
					s_active_stoppers.Add(stopper);

					return false;
				}
			}
			s_active_stoppers.Add(stopper);

			return true;
		}

		return false;
	}

	protected override IEnumerator active_bonus_coroutine()
	{
		if (s_coroutine_running == true)
		{
			yield break;
		}

		s_coroutine_running = true;
		m_runs_placement = true;

		// Runs while stored stoppers or saved entries remain; when no bucket is free, the count is
		// kept and the next frame tries again.
		while (s_num_stored_stoppers > 0 || s_saved_buckets != null)
		{
			bool stopper_placed = try_stop_bucket();
			if (stopper_placed == true)
			{
				s_num_stored_stoppers--;
			}

			yield return new WaitForEndOfFrame();
		}

		s_coroutine_running = false;
		m_runs_placement = false;
		Destroy(gameObject);
	}

	public static void save_static_stoppers_stored(int scene)
	{
		SaveSystem.SetInt("BI:Stopper", s_num_stored_stoppers);
		System.Text.StringBuilder builder = new StringBuilder();

		SpawnerPaplinko spawner_paplinko = SpawnerPaplinko.get_instance_paplinko();
		// Without a spawner, only the count is saved.
		if (spawner_paplinko == null)
		{
			return;
		}

		foreach (GameObject active_stopper in s_active_stoppers)
		{
			Stopper script = active_stopper.GetComponent<Stopper>();
			if (script == null)
			{
				continue;
			}

			// Each active stopper is written as index:hits, comma separated, for example 2:1,5:0,
			// which is the shape load_static_stoppers_stored splits apart.
			builder.Append(script.BucketIndex + ":" + script.HitsSoFar + ",");
		}

		string saved_buckets = builder.ToString();
		saved_buckets = saved_buckets.TrimEnd(new char[] { ',' });
		SaveSystem.SetString("BI:Stopper:Active", saved_buckets);
	}

	public static void load_static_stoppers_stored(int scene)
	{
		s_num_stored_stoppers = SaveSystem.GetInt("BI:Stopper", 0);
		string load_string = SaveSystem.GetString("BI:Stopper:Active", string.Empty);

		if (string.IsNullOrEmpty(load_string) == false)
		{
			s_saved_buckets = new List<string>();
			string[] split_string = load_string.Split(new char[] { ',' });
			foreach (string saved_bucket_string in split_string)
			{
				string[] splits = saved_bucket_string.Split(new char[] { ':' });
				if (splits.Length != 2)
				{
					// invalid bucket hit count pair
					continue;
				}

				s_saved_buckets.Add(saved_bucket_string);
			}
		}

		// add a bonus item from the resources folder to the scene to set the bonus item to active again
		if (s_num_stored_stoppers > 0 || s_saved_buckets != null)
		{
			// If the loaded prefab carries a BonusItemStopper, its coroutine is started directly
			// so that placement resumes without a pickup.
			UnityEngine.Object loader_prefab = UnityEngine.Resources.Load(STOPPER_ASSET_PATH);
			if (loader_prefab == null)
			{
				return;
			}

			GameObject stopper_bonus_item_loader = (GameObject)UnityEngine.Object.Instantiate(loader_prefab);
			if (stopper_bonus_item_loader == null)
			{
				return;
			}
			BonusItemStopper bonus_item_stopper = stopper_bonus_item_loader.GetComponent<BonusItemStopper>();

			if (bonus_item_stopper != null)
			{
				bonus_item_stopper.StartCoroutine(bonus_item_stopper.active_bonus_coroutine());
			}
		}
	}

	public static void remove_stopper(GameObject stopper)
	{
		if (s_active_stoppers.IndexOf(stopper) >= 0)
		{
			s_active_stoppers.Remove(stopper);
		}
	}
}
