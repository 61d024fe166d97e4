/*
 * Bunny records in a dictionary keyed by int, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class BunnyStateList
	{
		public Dictionary<int, BunnyState> serializableItems = new Dictionary<int, BunnyState>();
	}
}
