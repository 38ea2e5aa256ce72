/*
 * Runs one countdown shared by all instances. The first activation becomes the counting item: it
 * hides its renderer and children, turns off current spawnable consumables and ticks the timer
 * down every frame. When the timer reaches zero, it turns them back on and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class BonusItemRapidFire : BonusItem
{
	[SerializeField] float m_rapid_fire_duration = 5.0f; 

	private static float s_rapid_fire_timer = 0;

	private static BonusItemRapidFire s_counting_item = null;

	protected override void activate_bonus_logic()
	{
		// A later activation while counting only extends the shared timer and destroys itself; for
		// example, 3 seconds left plus a 5 second item gives 8.
		if (s_rapid_fire_timer > 0.0f && s_counting_item != null)
		{
			s_rapid_fire_timer += m_rapid_fire_duration;
			Destroy(gameObject);
			return;
		}

		m_bonus_active = true;

		//to give the appearance of being "used up", let's remove renders/colliders/etc		
		GetComponent<Renderer>().enabled = false;
		foreach (Transform child in transform)
		{
			if (child != null)
			{
				child.gameObject.SetActive(false);
			}
		}
		s_rapid_fire_timer = m_rapid_fire_duration;
		if (GameBase.get_instance() != null)
			GamePaplinko.get_instance_paplinko().set_using_current_spawnable_consumables(false);

		s_counting_item = this;
		StartCoroutine(active_bonus_coroutine());
	}

	protected override IEnumerator active_bonus_coroutine()
	{
		while (m_bonus_active)
		{
			// The static timer may be extended by other instances while this loop runs.
			s_rapid_fire_timer -= Time.deltaTime;
			if (s_rapid_fire_timer <= 0.0f)
			{
				//we are no longer active, remove
				m_bonus_active = false;
				if (GameBase.get_instance() != null)
					GamePaplinko.get_instance_paplinko().set_using_current_spawnable_consumables(true);
				Destroy(this.gameObject);
			}

			//yield for one frame
			yield return new WaitForEndOfFrame();
		}
	}
}
