using System.Collections.Generic;

namespace BVModels
{
	/// <summary>
	/// Gems keyed by int; ValueObjectJson writes the keys as strings.
	/// </summary>
	public class GemStateList
	{
		public Dictionary<int, GemState> serializableItems = new Dictionary<int, GemState>();
	}
}
