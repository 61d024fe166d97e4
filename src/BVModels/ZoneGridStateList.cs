/*
 * Grid cell records in a dictionary keyed by int, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class ZoneGridStateList
	{
		public Dictionary<int, ZoneGridState> serializableItems = new Dictionary<int, ZoneGridState>();
	}
}
