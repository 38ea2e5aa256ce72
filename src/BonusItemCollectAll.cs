/*
 * Activating this bonus asks the spawner, if one exists, to collect all balls with no miss
 * penalty.
 */
using UnityEngine;

public class BonusItemCollectAll : BonusItem 
{
    protected override void activate_bonus_logic()
    {
        SpawnerPaplinko spawner = SpawnerPaplinko.get_instance_paplinko();

        if (spawner != null)
        {
            spawner.collect_all_no_miss_penalty();
        }
    }    
}
