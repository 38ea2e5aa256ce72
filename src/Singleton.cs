/// <summary>
/// A plain process-wide instance, made on first use. It is no component, so it lives across scene
/// loads.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private static T s_instance;

	public static T Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new T();
			}
			return s_instance;
		}
	}
}
