/*
 * Popup records in a dictionary keyed by int, created empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class SeqPopUpStateList
	{
		public Dictionary<int, SeqPopUpState> serializableItems = new Dictionary<int, SeqPopUpState>();
	}
}
