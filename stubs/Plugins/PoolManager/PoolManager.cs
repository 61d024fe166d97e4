// Stand-in of the PoolManager plug-in (Path-o-logical): the registry of spawn pools by name.
using System.Collections.Generic;

public static class PoolManager
{
	public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
}
