/*
 * Inventory entries kept in an ordered list that starts empty.
 */
using System.Collections.Generic;

namespace BVModels
{
	public class InventoryState
	{
		public List<InventoryItemObj> serializableItems = new List<InventoryItemObj>();
	}
}
