/// <summary>
/// Turning off takes effect once, and only for a destructible peg with a PeggleManager present. It
/// plays the disappear effect, sets m_destroyed and has the manager destroy the peg.
/// </summary>
public class PeggleSpecialMission : PeggleSpecialBase
{
	protected override void turn_off_peggle()
	{
		if (m_is_destructible && !m_destroyed)
		{
			PeggleManager peggle_manager = PeggleManager.get_instance();
			if (peggle_manager)
			{
				if (m_peg_disappear_effect)
				{
					ParticleSystemManager.play_one_shot_effect_static(m_peg_disappear_effect, transform.localPosition, transform.parent);
				}
				m_destroyed = true;
				peggle_manager.destroy_peggle_base(this);
			}
		}
	}
}
