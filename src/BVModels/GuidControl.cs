/*
 * Four counters of the last guid assigned, one each for general, zone grid, plant patch grid and
 * singleton ids. The empty constructor leaves all four at 0. The other sets each counter from the
 * parameter of the same name.
 */
namespace BVModels
{
	public class GuidControl
	{
		public int lastAssignedGUID;
		public int lastAssignedZoneGridGUID;
		public int lastAssignedPlantPatchGridGUID;
		public int lastAssignedSingletonGUID;

		public GuidControl()
		{
		}

		public GuidControl(int lastAssignedGUID, int lastAssignedZoneGridGUID, int lastAssignedPlantPatchGridGUID, int lastAssignedSingletonGUID)
		{
			this.lastAssignedGUID = lastAssignedGUID;
			this.lastAssignedZoneGridGUID = lastAssignedZoneGridGUID;
			this.lastAssignedPlantPatchGridGUID = lastAssignedPlantPatchGridGUID;
			this.lastAssignedSingletonGUID = lastAssignedSingletonGUID;
		}
	}
}
