/*
 * Base for sound entries set up in the Inspector. Each holds the sound event it answers to, plus
 * looping, priority and uniqueness settings. Subclasses decide which clip get_sound_file returns
 * and what get_sound_file_current reports as the last clip chosen.
 */
using UnityEngine;

public abstract class SoundItemPaplinko : MonoBehaviour
{
	[SerializeField]
	private SoundEnum m_sound_play_event = SoundEnum.SOUND_NONE;
	[SerializeField]
	private bool m_loop = false;
	[SerializeField]
	private int m_priority;
	[SerializeField]
	private bool m_unique = false;

	public enum SoundEnum
	{
		/// <summary>
		/// Because SOUND_NONE is -1, the real sounds are numbered from 0. SOUNDS_SIZE, as the last
		/// member, then equals the number of real sounds.
		/// </summary>
		SOUND_NONE = -1,
		SOUND_BACKGROUND,
		SOUND_PEGGLE_HIT,
		SOUND_ITEM_MISS,
		SOUND_CONSUMABLE_HIT,
		SOUND_CURRENCY_COLLECTED,
		SOUND_PRIZE_COLLECTED,
		SOUND_BONUS_COLLECTED,
		SOUND_PUZZLE_COLLECTED,
		SOUND_TRADE_IN_COLLECTION,
		SOUND_LEVEL_UP,
		SOUND_NO_CURRENCY,
		SOUND_CONSUMABLE_REGENERATED,
		SOUND_MISSION_COMPLETE,
		SOUND_NO_CONSUMABLES,
		SOUND_NO_CONSUMABLES_POPUP,
		SOUND_RARE_PRIZE_COLLECTED,
		SOUND_BONUS_BOX_COLLECTED,
		SOUND_PEG_MULTIPLIER,
		SOUND_PEG_TREASURE,
		SOUND_PEG_BONUS,
		SOUND_PEG_BOMB,
		SOUND_PEG_SPONGE,
		SOUND_PEG_GRAVITY,
		SOUND_PEG_CHOP,
		SOUND_PEG_SHIELD,
		SOUND_PEG_PORTAL,
		SOUND_PEG_TURRET,
		SOUND_PEG_INDESTRUCTIBLE,
		SOUND_PEG_TURRET_SHOOT,
		SOUND_PRIZE_TIME,
		SOUND_BONUS_BALL_SPILL,
		SOUND_ACHIEVEMENT,
		SOUND_STOPPER_HIT,
		SOUND_NEW_HIGH_SCORE,	    
		SOUND_SLIME_MELT,
		SOUND_CURRENCY_COLLECTED_PIRATE,
		SOUND_CURRENCY_COLLECTED_NINJA,
		SOUND_MISS_NINJA,
		SOUND_CURRENCY_COLLECTED_PRINCESS,
		SOUND_PEG_KILL_SLIME,
		SOUNDS_SIZE
	}

	/// <summary>
	/// get_sound_file may choose a new clip and update the stored current one.
	/// get_sound_file_current only reads that choice.
	/// </summary>
	public abstract AudioClip get_sound_file();
	public abstract AudioClip get_sound_file_current();

	public SoundEnum get_play_event()
	{
		return m_sound_play_event;
	}

	public bool is_looped()
	{
		return m_loop;
	}

	public int get_priority()
	{
		return m_priority;
	}

	public bool is_unique()
	{
		return m_unique;
	}
}
