/*
 * Plain bug record: guid, position vector and pattern number, no defaults.
 */
namespace BVModels
{
	public class BugState
	{
		public int guid;
		public BVVector3 position;
		public int patternID;
	}
}
