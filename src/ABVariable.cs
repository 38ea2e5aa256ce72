/// <summary>
/// One A/B-tested setting with its default value.
/// </summary>
public class ABVariable<T>
{
	public T Value { get; private set; }

	public ABVariable(T default_value)
	{
		Value = default_value;
	}
}
