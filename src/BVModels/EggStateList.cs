/*
 * Egg records in a dictionary keyed by int, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class EggStateList
	{
		public Dictionary<int, EggState> serializableItems = new Dictionary<int, EggState>();
	}
}
