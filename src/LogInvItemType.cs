/// <summary>
/// Four inventory item types, numbered from zero in declaration order.
/// </summary>
public enum LogInvItemType
{
	Bunny,
	Decor,
	Food,
	Furniture
}
