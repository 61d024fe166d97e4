/*
 * Quest records in a dictionary keyed by int, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class QuestStateList
	{
		public Dictionary<int, QuestState> serializableItems = new Dictionary<int, QuestState>();
	}
}
