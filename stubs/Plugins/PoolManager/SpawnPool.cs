// Stand-in of the PoolManager plug-in (Path-o-logical): SpawnPool, reuses despawned instances of prefabs.
using System.Collections.Generic;
using UnityEngine;

public class SpawnPool : MonoBehaviour
{
	// Registered in PoolManager.Pools under this name; empty means the GameObject's name.
	public string poolName = "";

	readonly Dictionary<Transform, Transform> _prefabOf = new Dictionary<Transform, Transform>();
	readonly List<Transform> _despawned = new List<Transform>();

	public Transform group
	{
		get { return transform; }
	}

	public void Awake()
	{
		if (string.IsNullOrEmpty(poolName))
		{
			poolName = gameObject.name;
		}
		PoolManager.Pools[poolName] = this;
	}

	public void OnDestroy()
	{
		if (PoolManager.Pools.ContainsKey(poolName) && PoolManager.Pools[poolName] == this)
		{
			PoolManager.Pools.Remove(poolName);
		}
	}

	// An instance comes back active under the pool's group and gets the OnSpawned message.
	public Transform Spawn(Transform prefab)
	{
		Transform instance = null;
		for (int i = 0; i < _despawned.Count; i++)
		{
			Transform candidate = _despawned[i];
			if (candidate == null)
			{
				_despawned.RemoveAt(i--);
			}
			else if (_prefabOf[candidate] == prefab)
			{
				_despawned.RemoveAt(i);
				instance = candidate;
				break;
			}
		}
		if (instance == null)
		{
			instance = ((GameObject)Object.Instantiate(prefab.gameObject)).transform;
			_prefabOf[instance] = prefab;
		}
		instance.parent = group;
		instance.gameObject.SetActive(true);
		instance.gameObject.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
		return instance;
	}

	public void Despawn(Transform instance)
	{
		instance.gameObject.SetActive(false);
		if (_prefabOf.ContainsKey(instance) && !_despawned.Contains(instance))
		{
			_despawned.Add(instance);
		}
	}
}
