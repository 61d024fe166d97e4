/*
 * Dance floor records in an int-keyed dictionary, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class DanceFloorStateList
	{
		public Dictionary<int, DanceFloorState> serializableItems = new Dictionary<int, DanceFloorState>();
	}
}
