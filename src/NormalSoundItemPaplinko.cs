/*
 * Sound item that returns its one assigned clip as both the next and the current sound.
 */
using UnityEngine;

public class NormalSoundItemPaplinko : SoundItemPaplinko
{
	[SerializeField]
	private AudioClip m_sound_file;

	public override AudioClip get_sound_file()
	{
		return m_sound_file;
	}

	public override AudioClip get_sound_file_current()
	{
		return m_sound_file;
	}
}
