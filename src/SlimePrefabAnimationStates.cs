/// <summary>
/// Animation indices of the slime blob thrown off when a slime is destroyed.
/// </summary>
public enum SlimePrefabAnimationStates
{
	SPLAT
}
