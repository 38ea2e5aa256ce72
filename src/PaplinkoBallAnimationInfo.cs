/*
 * Holds an inspector-set array of ball face animation groups, each naming a sprite and an object
 * animation for every ball state. The groups are served by index through a static lookup backed by
 * the first instance that wakes.
 */
using UnityEngine;

// This class is meant to store information about the animation types that Paplinko balls can have
public class PaplinkoBallAnimationInfo : MonoBehaviour
{
	[System.Serializable]
	public class FaceAnimationInfoGroup
	{
		[System.Serializable]
		public class FaceAnimationInfo
		{
			public string sprite_animation_name = string.Empty;
			public string object_animation_name = string.Empty;
		}

		public FaceAnimationInfo idle_animation;
		public FaceAnimationInfo peggle_hit_animation;
		public FaceAnimationInfo redeem_from_idle_animation;
		public FaceAnimationInfo redeem_from_hit_animation;
		public FaceAnimationInfo miss_from_idle_animation;
		public FaceAnimationInfo miss_from_hit_animation;
		public FaceAnimationInfo leave_bucket_animation;
		public FaceAnimationInfo leave_bucket_from_miss_animation;
	}

	[SerializeField]
	protected FaceAnimationInfoGroup[] m_animations; 

	protected static PaplinkoBallAnimationInfo s_instance = null;

	/// <summary>
	/// Only the first instance to wake becomes the shared one. Later instances keep their own
	/// array, but the lookup never reads it.
	/// </summary>
	public void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
	}

	/// <summary>
	/// Returns null before any instance has woken, or when the id is at or past the array length.
	/// For example, with three groups, id 3 returns null.
	/// </summary>
	public static FaceAnimationInfoGroup get_animation_info(int animation_id)
	{
		if (s_instance == null)
		{
			return null;
		}

		if (animation_id < s_instance.m_animations.Length)
		{
			return s_instance.m_animations[animation_id];
		}
		
		return null;
	}
}
