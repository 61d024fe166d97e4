using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the records (voItems) of one kind of game object. Each live object has a
/// DeltaRemoteSerializable in serializableItems, keyed by guid and attached to its record;
/// getData copies the objects' current values into their records.
/// </summary>
public class BaseDataManager<T> : VOSerializable<T> where T : new()
{
	protected Transform transformGroup;
	protected Hashtable forceCustoms;

	public BaseDataManager(Transform targetTransform = null)
	{
		transformGroup = targetTransform;
		voItems = new T();
		serializableItems = new Dictionary<int, ISerializable>();
	}

	/// <summary>
	/// Links the live objects to their records.
	/// </summary>
	public virtual void parseChildren()
	{
	}

	public virtual void saveChild(object child)
	{
	}

	public virtual void addChild(object child)
	{
	}

	public virtual void removeChild(object child)
	{
	}

	public virtual void applyDeltaTime(double deltaTimeIn = -1)
	{
	}

	/// <summary>
	/// Takes a loaded record list as it is; the game objects are built from it by their spawners.
	/// </summary>
	public override void setData(object data)
	{
		if (data is T)
		{
			voItems = (T)data;
		}
	}

	/// <summary>
	/// Refreshes the records from the live objects and returns them; children are not parsed here.
	/// </summary>
	public override object getData(bool skipParseChildren = false)
	{
		parseSerializedList();
		return voItems;
	}

	/// <summary>
	/// Skips objects that have been destroyed but not yet removed.
	/// </summary>
	public override void parseSerializedList()
	{
		foreach (ISerializable item in new List<ISerializable>(serializableItems.Values))
		{
			object target = item.getTarget();
			if (target == null || (target is Object && (Object)target == null))
			{
				continue;
			}
			item.getData(false);
		}
	}

	public override void saveData(bool skipParseChildren = false)
	{
		if (skipParseChildren == false)
		{
			parseChildren();
		}
		getData(true);
	}
}
