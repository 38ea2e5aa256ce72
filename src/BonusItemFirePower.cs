/*
 * Timed bonus that, while its countdown runs, gives each ball passed to the spawner's
 * consumable-spawned callback a child shield object, marks that ball as not affected by misses and
 * lets it destroy slime. turn_on_bonus adds a UI timer fed by get_remaining_time and subscribes
 * add_shield_to_ball before the base class starts the countdown; turn_off_bonus unsubscribes it.
 */
using UnityEngine;

public class BonusItemFirePower : BonusItemTimedBonus
{
	[SerializeField] private GameObject m_shield_prefab;

	/// <summary>
	/// Static, so every instance of this class shares one remaining time.
	/// </summary>
	private static float s_timer = 0;

	protected override float m_timer
	{
		get { return s_timer; }
		set { s_timer = value; }
	}

	protected override string m_save_string_id
	{
		get 
		{ 
			return "::bi_fp::"; 
		}
		set {}
	}
	
	public override void turn_on_bonus()
	{
		if(GameUIManagerPaplinko.get_instance_paplinko() != null)
		{
			GameUIManagerPaplinko.get_instance_paplinko().addTimer(get_remaining_time, "Fire Power");
		}

		if(SpawnerPaplinko.get_instance_paplinko() != null)
		{
			SpawnerPaplinko.get_instance_paplinko().register_delegate_consumable_spawned(add_shield_to_ball);
		}

		base.turn_on_bonus();
	}

	public override void turn_off_bonus()
	{
		if(SpawnerPaplinko.get_instance_paplinko() != null)
		{
			SpawnerPaplinko.get_instance_paplinko().unregister_delegate_consumable_spawned(add_shield_to_ball);
		}
    }

	private void add_shield_to_ball(PaplinkoBallBase paplinko_ball)
	{
		GameObject shield = Instantiate(m_shield_prefab) as GameObject;
		shield.transform.parent = paplinko_ball.transform;
		shield.transform.localPosition = new Vector3(0.0f, 0.0f, -1.5f);

		paplinko_ball.set_affected_by_miss(false);
		paplinko_ball.set_destroy_slime(true);
    }
}
