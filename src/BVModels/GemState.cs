/*
 * Gem record: guid, gem id and position, with no defaults set.
 */
namespace BVModels
{
	public class GemState
	{
		public int guid;
		public int gemId;
		public BVVector3 position;
	}
}
