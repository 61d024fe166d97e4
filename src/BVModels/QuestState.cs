/*
 * Quest record: definition id, three completion flags and a progress count.
 */
namespace BVModels
{
	public class QuestState
	{
		public int guid;
		public string defID = "-1";
		public bool isCompleted;
		public bool completeWhenUnlocked;
		public bool isCollected;
		public int progress;
	}
}
