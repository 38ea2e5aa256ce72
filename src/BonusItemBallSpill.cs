/*
 * Spawns a row of balls near m_spawn_position.x, each with a random vertical offset, and launches
 * them with an explosion force from 2 units above the spawn position. Each ball can get a shield
 * child that stops it counting as a miss.
 */
using UnityEngine;

public class BonusItemBallSpill : BonusItem 
{
    [SerializeField]
    private bool m_shielded_balls=false;

    [SerializeField]
    private bool m_destroy_slime = false;

    [SerializeField]
    private GameObject m_shield_prefab = null;
    
    [SerializeField]
    private int m_number_of_balls_to_spill = 1;

    [SerializeField]
    private float m_spacing = 1.2f;

    [SerializeField]
    private float m_vertical_variation = 1f;

	[SerializeField]
	private Vector3 m_spawn_position = new Vector3(.5f, 12f, 13f);

	[SerializeField]
	private float m_launch_force = 200.0f;
	
    protected override void activate_bonus_logic()
    {
        SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();

        if (spawner != null)
        {
            GamePaplinko game = GamePaplinko.get_instance_paplinko();

            if (game != null)
            {
                // Turned off around the spawn loop and back on afterwards.
                game.set_using_current_spawnable_consumables(false);

                Vector3 position = m_spawn_position;
                // The row starts half its width to the left. With 5 balls spaced 1.2, x starts at
                // 0.5 - 3.0 = -2.5, and the balls sit at -2.5, -1.3, -0.1, 1.1 and 2.3.
                position.x -= m_number_of_balls_to_spill / 2.0f * m_spacing;

                for (int i = 0; i < m_number_of_balls_to_spill; i++)
                {
                    Vector3 spawn_position_with_variation = position + new Vector3( 0, Random.Range(-m_vertical_variation, m_vertical_variation), 0 );

                    PaplinkoBallBase spawned_ball = spawner.spawn_consumable( spawn_position_with_variation, false, true, true );

					// Force 200 by default, radius 5, centred on the unvaried spawn position
					// raised by 2.
					spawned_ball.GetComponent<Rigidbody>().AddExplosionForce(m_launch_force, m_spawn_position + new Vector3(0,2,0), 5.0f);

					position.x += m_spacing;


                    // Shields need both the flag and a prefab. The shield sits 1.5 units toward
                    // negative z from the ball's centre.
                    if ( m_shielded_balls && m_shield_prefab != null)
                    {
                        GameObject shield = (GameObject)GameObject.Instantiate(m_shield_prefab);

                        shield.transform.parent = spawned_ball.transform;
                        shield.transform.localPosition = new Vector3(0, 0, -1.5f);

                        //set the ball not to fall off
                        spawned_ball.set_affected_by_miss( false );
                        spawned_ball.set_destroy_slime( m_destroy_slime );
                    }
                }

                game.set_using_current_spawnable_consumables(true);

                if ( game.is_paused() )
                {
                    game.pause_game();
                }

                PaplinkoManager paplinko_manager = PaplinkoManager.get_instance();

                if (paplinko_manager != null)
                {
                    paplinko_manager.turn_off_spawn_help_image();
                }
            }
        }
    }    
}
