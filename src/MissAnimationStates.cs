/// <summary>
/// Animation indices of the slime (miss) item's sprite.
/// </summary>
public enum MissAnimationStates
{
	IDLE,
	ACTIVE,
	FAIL,
	MELT
}
