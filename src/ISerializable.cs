/// <summary>
/// A serializable item as the data managers hold it: its target object and its record.
/// </summary>
public interface ISerializable
{
	object getTarget();

	object getData(bool skipParseChildren = false);
}
