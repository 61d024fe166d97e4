/*
 * Tagged grid entries in an int-keyed dictionary, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class ZoneGridTaggedList
	{
		public Dictionary<int, ZoneGridTag> serializableItems = new Dictionary<int, ZoneGridTag>();
	}
}
