namespace skCollisionDetectors
{
	/// <summary>
	/// Ids exchanged with the server. A processed id starts with '~'; DeProcess hands any other
	/// string back unchanged, so plain ids read the same either way.
	/// </summary>
	public static class ServerData
	{
		private const string MARK = "~";
		private static readonly skCH_MaterialRenderer _cipher = new skCH_MaterialRenderer("server-ids-burrow", LocalState.GetAABB());

		public static string Process(string data)
		{
			if (data == null)
			{
				return null;
			}
			return MARK + _cipher.Process(data);
		}

		public static string DeProcess(string data)
		{
			if (data == null || !data.StartsWith(MARK))
			{
				return data;
			}
			return _cipher.DeProcess(data.Substring(MARK.Length));
		}
	}
}
