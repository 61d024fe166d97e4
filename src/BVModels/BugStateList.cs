/*
 * Bug records in a dictionary keyed by int, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class BugStateList
	{
		public Dictionary<int, BugState> serializableItems = new Dictionary<int, BugState>();
	}
}
