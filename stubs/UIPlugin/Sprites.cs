// Stands in for the UI plug-in's sprites (EZ GUI / SpriteManager 2 style): SpriteBase, PackedSprite and
// their UVAnimation. Nothing is drawn: an animation only runs for its length, timed by the engine's Time.
using UnityEngine;

[System.Serializable]
public class UVAnimation
{
	public enum ANIM_END_ACTION
	{
		Revert_To_Static,
		Play_Default_Anim
	}

	public string m_name = "";
	public int m_frame_count = 1;
	public float m_framerate = 2.0f;
	public int loopCycles = 0;
	public ANIM_END_ACTION onAnimEnd = ANIM_END_ACTION.Revert_To_Static;

	public float get_length()
	{
		return m_frame_count / m_framerate * (loopCycles + 1);
	}
}

public class SpriteBase : MonoBehaviour
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);

	// Length of an animation the sprite holds no UVAnimation for.
	const float DEFAULT_ANIM_LENGTH = 0.5f;

	public UVAnimation[] animations = new UVAnimation[0];

	protected bool m_hidden;
	UVAnimation m_cur_anim;
	int m_cur_index = -1;
	bool m_animating;
	float m_time_left;
	AnimCompleteDelegate m_anim_complete;

	// Plays the default animation.
	public void PlayAnim()
	{
		PlayAnim(0);
	}

	public void PlayAnim(int index)
	{
		UVAnimation anim = null;
		if (animations != null && index >= 0 && index < animations.Length)
		{
			anim = animations[index];
		}
		start_anim(index, anim);
	}

	public void PlayAnim(string name)
	{
		for (int i = 0; animations != null && i < animations.Length; i++)
		{
			if (animations[i] != null && animations[i].m_name == name)
			{
				start_anim(i, animations[i]);
				return;
			}
		}
		start_anim(-1, null);
	}

	// Plays the animation unless it is already playing.
	public void DoAnim(int index)
	{
		if (!m_animating || m_cur_index != index)
		{
			PlayAnim(index);
		}
	}

	public void StopAnim()
	{
		m_animating = false;
	}

	public void RevertToStatic()
	{
		m_animating = false;
		m_cur_anim = null;
		m_cur_index = -1;
	}

	public bool IsAnimating()
	{
		return m_animating;
	}

	public UVAnimation GetCurAnim()
	{
		return m_cur_anim;
	}

	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		m_anim_complete = del;
	}

	public void Hide(bool hide)
	{
		m_hidden = hide;
		Renderer sprite_renderer = GetComponent<Renderer>();
		if (sprite_renderer)
		{
			sprite_renderer.enabled = !hide;
		}
	}

	void start_anim(int index, UVAnimation anim)
	{
		m_cur_index = index;
		m_cur_anim = anim;
		m_time_left = anim != null ? anim.get_length() : DEFAULT_ANIM_LENGTH;
		m_animating = true;
	}

	// At its end an animation goes on to the default one (index 0) or reverts to static and reports.
	void Update()
	{
		if (!m_animating)
		{
			return;
		}
		m_time_left -= Time.deltaTime;
		if (m_time_left > 0.0f)
		{
			return;
		}
		if (m_cur_anim != null && m_cur_anim.onAnimEnd == UVAnimation.ANIM_END_ACTION.Play_Default_Anim)
		{
			PlayAnim(0);
			return;
		}
		RevertToStatic();
		if (m_anim_complete != null)
		{
			m_anim_complete(this);
		}
	}
}

public class PackedSprite : SpriteBase
{
	public enum UIButtonStates
	{
		ACTIVE,
		DISABLED
	}
}
