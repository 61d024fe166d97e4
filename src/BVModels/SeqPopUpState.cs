/*
 * Popup record of type seqType; questID and giftID default to "-1", and both texts start empty.
 */
namespace BVModels
{
	public class SeqPopUpState
	{
		public int guid;
		public int seqType;
		public string titleText = string.Empty;
		public int value;
		public string dialogText = string.Empty;
		public string questID = "-1";
		public string giftID = "-1";
	}
}
