/*
 * Sound item that returns its clips in order, wrapping to the first after the last, and stores the
 * one returned as current. An empty array gives null.
 */
using UnityEngine;

public class SequentialSoundItemPaplinko : SoundItemPaplinko
{
	[SerializeField]
	private AudioClip[] m_sound_files;
	private AudioClip m_current_sound;
	int m_next_index;
	public override AudioClip get_sound_file()
	{
		if(m_next_index>=m_sound_files.Length)
		{
			m_next_index=0;
		}
		
		if(m_sound_files.Length > 0)
		{
			m_current_sound = m_sound_files[m_next_index++]; 
			return m_current_sound;
		}

		return null;
	}

	public override AudioClip get_sound_file_current()
	{
		return m_current_sound;
	}
}
