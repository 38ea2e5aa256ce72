/*
 * Sound item that picks a random clip from its array on each get_sound_file call and stores it as
 * current. An empty array gives null.
 */
using UnityEngine;

public class RandomSoundItemPaplinko : SoundItemPaplinko
{
	[SerializeField]
	private AudioClip[] m_sound_files;
	private AudioClip m_current_sound;

	public override AudioClip get_sound_file()
	{
		if(m_sound_files.Length > 0)
		{
			m_current_sound = m_sound_files[Random.Range(0, m_sound_files.Length)]; 
			return m_current_sound;
		}

		return null;
	}

	public override AudioClip get_sound_file_current()
	{
		return m_current_sound;
	}
}
