/*
 * Count records in a dictionary keyed by int, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class CountStateList
	{
		public Dictionary<int, CountState> serializableItems = new Dictionary<int, CountState>();
	}
}
