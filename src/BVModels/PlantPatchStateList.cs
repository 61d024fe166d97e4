using System.Collections.Generic;

namespace BVModels
{
	/// <summary>
	/// Plant patches keyed by int; the JSON keys are strings.
	/// </summary>
	public class PlantPatchStateList
	{
		public Dictionary<int, PlantPatchState> serializableItems = new Dictionary<int, PlantPatchState>();
	}
}
