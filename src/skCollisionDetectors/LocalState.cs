namespace skCollisionDetectors
{
	/// <summary>
	/// Save-state cipher keyed by a player's bvId. It is the batch-file cipher with GetAABB() as the
	/// second key, so a GS.txt line written by the batch control reads back through DeProcess.
	/// </summary>
	public static class LocalState
	{
		private const string SALT = "den-salt-4417-rabbit";

		public static string GetAABB()
		{
			return SALT;
		}

		public static string Process(string data, string key)
		{
			return new skCH_MaterialRenderer(key, SALT).Process(data);
		}

		public static string DeProcess(string data, string key)
		{
			return new skCH_MaterialRenderer(key, SALT).DeProcess(data);
		}
	}
}
