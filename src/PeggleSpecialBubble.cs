/// <summary>
/// Registers itself as a BUBBLE special in Start and is destroyed, not hidden, when turned off.
/// </summary>
public class PeggleSpecialBubble : PeggleSpecialBase
{
	private void Start()
	{
		init(PeggleManager.SpecialPeggleTypes.BUBBLE, false);
	}
	protected override void turn_off_peggle()
	{
		destroy();
	}
}
