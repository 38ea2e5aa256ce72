/// <summary>
/// Animation indices of the mystery box sprite.
/// </summary>
public enum MysteryBoxAnimationStates
{
	IDLE,
	OPENING
}
