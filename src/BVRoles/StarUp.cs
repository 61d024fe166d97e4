namespace BVRoles
{
	/// <summary>
	/// Gift ids sent for verification; StarDown.DeProcess turns the server's echo back into the id.
	/// </summary>
	public static class StarUp
	{
		internal static readonly skCH_MaterialRenderer cipher = new skCH_MaterialRenderer("gift-star-verify", skCollisionDetectors.LocalState.GetAABB());

		public static string Process(string giftId)
		{
			return cipher.Process(giftId);
		}
	}
}
