using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays pooled-free sound effects by spawning one AudioSource per play, ducks lower-priority
/// sources under the highest one playing, and keeps the sound and music toggles.
/// </summary>
public class SoundManagerPaplinko : MonoBehaviour
{
    [SerializeField]
    private AudioSource m_audio_source_prefab;

    [SerializeField]
    private AudioSource m_music_source;

    [SerializeField]
    private AudioSource[] m_button_click_audio_sources;

    private List<AudioSource> m_audio_source_list = new List<AudioSource>();

    private SoundItemPaplinko[] m_sound_array = null;

    private bool m_sound_enabled = true;
    private bool m_music_enabled = true;

    // bit 1 = sound effects on, bit 4 = music on
    int m_sound_status = 1 | 4;

    /// <summary>
    /// Highest priority among sources still in the list; Update lowers it when those sources
    /// finish, so ducking releases.
    /// </summary>
    int m_highest_priority = 0;
    [SerializeField]
    private float m_priority_ducking_volume = 0.1f;

    private static SoundManagerPaplinko s_instance = null;

    public void Awake()
    {
        // Last instance to wake wins; get_instance returns null before any Awake.
        s_instance = this;
    }

    public static SoundManagerPaplinko get_instance()
    {
        return s_instance;
    }


    public void init()
    {
        //setup the array of AudioClips - used for audio playback for the SoundItem's respective index
        m_sound_array = new SoundItemPaplinko[(int)SoundItemPaplinko.SoundEnum.SOUNDS_SIZE];
        SoundItemPaplinko[] sounds = base.gameObject.GetComponentsInChildren<SoundItemPaplinko>();

        foreach (SoundItemPaplinko item in sounds)
        {
            //only access SoundItem's if they have a sound file assigned in the inspector
            if (item.get_play_event() != SoundItemPaplinko.SoundEnum.SOUND_NONE && item.get_play_event() != SoundItemPaplinko.SoundEnum.SOUNDS_SIZE)
            {
                //assign the SoundItem to the array of sounds depending on the enum index from the inspector
                m_sound_array[(int)item.get_play_event()] = item;
            }
        }
    }

    /// <summary>
    /// Swaps a button's prefab source for the shared button source with the same clip, so
    /// toggle_sound and load_instance_data can mute it; returns the prefab unchanged when nothing
    /// matches or it is null.
    /// </summary>
    public AudioSource get_audio_source_from_prefab(AudioSource prefab)
    {
        if (prefab != null)
        {
            foreach (AudioSource source in m_button_click_audio_sources)
            {
                if (source.clip == prefab.clip)
                {
                    return source;
                }
            }
        }
        return prefab;
    }

    /// <summary>
    /// Safe to call before any instance exists; the sound is just dropped.
    /// </summary>
    public static void play_sound_static(SoundItemPaplinko.SoundEnum play_event)
    {
        if (get_instance())
        {
            get_instance().play_sound(play_event);
        }
    }

    public void play_sound(SoundItemPaplinko.SoundEnum play_event)
    {
        //if the sounds are off, don't play the sounds
        if (!m_sound_enabled)
        {
            return;
        }

        //if the SoundItems haven't been setup in the awake, and we have a valid play event, return
        if (m_sound_array == null || (m_sound_array.Length == 0 && MathHelper.within((int)play_event, 0, (int)SoundItemPaplinko.SoundEnum.SOUNDS_SIZE)))
        {
            return;
        }

        //get the respective SoundItem at the play_event index in the inspector
        SoundItemPaplinko sound = m_sound_array[(int)play_event];

        if (sound)
        {
            AudioClip file = sound.get_sound_file();
            if (file)
            {
                // Unique sounds are skipped while any tracked source still holds their clip.
                if (!sound.is_unique() || !is_sound_playing(sound) )
                {
                    //get a new instance of the audio source for simultaneous sounds of the same audio file/type
                    AudioSource source = Instantiate(m_audio_source_prefab) as AudioSource;
                    source.transform.parent = this.transform;
                    //configure the AudioSource and start the sound
                    source.clip = file;
                    source.priority = sound.get_priority();

                    source.loop = sound.is_looped();

                    // A new sound below the current top priority starts ducked; Update reapplies
                    // the same rule every frame.
                    if (source.priority < m_highest_priority)
                    {
                        source.volume = m_priority_ducking_volume;
                        //add ducking to lesser sounds
                    }

                    source.Play();
                    m_audio_source_list.Add(source);

                    // Only raised here; lowering happens in Update once the top source is gone.
                    if (source.priority > m_highest_priority)
                    {
                        m_highest_priority = source.priority;
                    }
                }
            }
        }
    }

    //stop the sound associated with that specific SoundItem
    public void stop_sound(SoundItemPaplinko.SoundEnum play_event)
    {
        if (m_sound_array.Length == 0)
        {
            return;
        }

        SoundItemPaplinko sound = m_sound_array[(int)play_event];

        if (sound)
        {
            AudioClip file = sound.get_sound_file();
            if (file)
            {
                foreach (AudioSource source in m_audio_source_list)
                {
                    if (source.clip == file)
                    {
                        source.Stop();
                    }
                }
            }
        }
    }

    public bool is_sound_playing(SoundItemPaplinko sound_item)
    {
        if (sound_item != null)
        {
            foreach (AudioSource source in m_audio_source_list)
            {
                if (source.clip == sound_item.get_sound_file_current())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Recomputes the top priority from live sources, sets each volume to full or ducked, and
    /// destroys sources that stopped.
    /// </summary>
    public void Update()
    {
        int highest = 0;

        for (int i = 0; i < m_audio_source_list.Count; i++)
        {
            if (m_audio_source_list[i].priority > highest)
            {
                highest = m_audio_source_list[i].priority;
            }
        }

        // Only lowers the stored value, so a priority raised in play_sound this frame is kept.
        if (highest < m_highest_priority)
        {
            m_highest_priority = highest;
        }

        for (int i = 0; i < m_audio_source_list.Count; i++)
        {
            if (m_audio_source_list[i].priority < m_highest_priority)
            {
                m_audio_source_list[i].volume = m_priority_ducking_volume;
            }
            else
            {
                m_audio_source_list[i].volume = 1.0f;
            }

            if (!m_audio_source_list[i].isPlaying)
            {
                Destroy(m_audio_source_list[i].gameObject);
                // Removing inside the forward loop shifts the next entry into index i, so that
                // entry skips its check until the next frame.
                m_audio_source_list.Remove(m_audio_source_list[i]);
            }
        }
    }

    //SOUND AND MUSIC

    //changes all sounds to the mute or un-mute state passed in
    public void toggle_sound()
    {
        // Mutes rather than stops, so looped sounds resume where they are when unmuted.
        m_sound_enabled = !m_sound_enabled;

        foreach (AudioSource source in m_audio_source_list)
        {
            source.mute = !m_sound_enabled;
        }

        //also mute all the sounds on the buttons
        for (int i = 0; i < m_button_click_audio_sources.Length; i++)
        {
            m_button_click_audio_sources[i].mute = !m_sound_enabled;
        }
    }

    public bool is_sound_on()
    {
        return m_sound_enabled;
    }

    //play or stop the music
    public void toggle_music()
    {
        m_music_enabled = !m_music_enabled;

        if (m_music_source)
        {
            if (m_music_enabled)
            {
                m_music_source.Play();
            }
            else
            {
                m_music_source.Stop();
            }
        }
    }

    public bool is_music_on()
    {
        return m_music_enabled;
    }

    /// <summary>
    /// Packs the toggles as bit 1 for sound and bit 4 for music; both on stores 5, matching the
    /// load default.
    /// </summary>
    public void save_instance_data()
    {
        int output = 0;
        output += (m_music_enabled ? 4 : 0);
        output += (m_sound_enabled ? 1 : 0);
        SaveSystem.SetInt("SoundManager::sound_and_music_enabled", output);
    }

    public void load_instance_data()
    {
        // 5 turns both sound and music on when nothing has been saved.
        int val = SaveSystem.GetInt("SoundManager::sound_and_music_enabled", 5);

        m_sound_enabled = (val & 1) != 0;
        m_music_enabled = (val & 4) != 0;

        //also turn music on if it's enabled
        if (m_music_enabled && m_music_source)
        {
            m_music_source.Play();
        }

        // turn off all sounds that are currently playing
        foreach (AudioSource source in m_audio_source_list)
        {
            source.mute = !m_sound_enabled;
        }

        //also disable the sounds on the buttons
        for (int i = 0; i < m_button_click_audio_sources.Length; i++)
        {
            m_button_click_audio_sources[i].mute = !m_sound_enabled;
        }
    }

    private void save_status()
    {
        m_sound_status = 0;
        m_sound_status += (m_music_enabled ? 4 : 0);
        m_sound_status += (m_sound_enabled ? 1 : 0);
    }

    private void load_status()
    {
        m_sound_enabled = (m_sound_status & 1) != 0;
        m_music_enabled = (m_sound_status & 4) != 0;
    }

    /// <summary>
    /// Keeps the current toggles in m_sound_status and switches both flags off; sources already
    /// playing are neither muted nor stopped.
    /// </summary>
    public void pause_sounds()
    {
        save_status();
        m_sound_enabled = false;
        m_music_enabled = false;
    }

    /// <summary>
    /// Restores the flags saved by pause_sounds; calling it without a prior pause restores the
    /// initial both-on value.
    /// </summary>
    public void unpause_sounds()
    {
        load_status();
    }
}
