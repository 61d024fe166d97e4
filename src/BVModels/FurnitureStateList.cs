/*
 * Furniture records in a dictionary keyed by int, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class FurnitureStateList
	{
		public Dictionary<int, FurnitureState> serializableItems = new Dictionary<int, FurnitureState>();
	}
}
