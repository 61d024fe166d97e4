/*
 * Wraps a delta object and copies its field values into a separate value object through the
 * VOSerializable machinery. attach records the value object and a caller, and builds a schema from
 * the value object's field names, with forced names marked "custom". declareSerializeSchema, run
 * by guaranteedInit, fills serializableSchema with the delta's current values for the names the
 * delta also has, and "custom" otherwise. getData then pushes those values into the value object.
 * Custom requests and child add and remove calls are forwarded by reflection to methods of the
 * same name on the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public class DeltaRemoteSerializable<T> : VOSerializable<T>
{
	private Hashtable deltaSerializableSchema;
	private Hashtable deltaReflectionProps;
	private object deltaObj;
	private Type deltaType;
	private bool attached;

	public DeltaRemoteSerializable(object deltaObjIn)
	{
		// target and deltaObj are one object, so reflection on target reads the delta.
		this.target = deltaObj = deltaObjIn;
		this.deltaType = deltaObj.GetType();
		return;
	}

	public bool isAttached
	{
		get
		{
			return attached;
		}
	}

	/// <summary>
	/// A second call while attached is ignored; detach first. Once serializableSchema is filled,
	/// guaranteedInit does not rebuild it, so a later attach keeps the names declared the first
	/// time.
	/// </summary>
	public void attach(object linkToCallerIn, object vo, Hashtable forceCustoms = null)
	{
		if (!attached)
		{
			attached = true;
			this.voObj = vo;
			this.linkToCaller = linkToCallerIn;
			this.deltaSerializableSchema = new Hashtable();
			var fields = this.voObj.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			var index = 0;
			while (index < fields.Length)
			{
				var field = fields[index];
				if (forceCustoms == null || !forceCustoms.ContainsKey(field.Name))
				{
					// Each field of the value object, public or not, maps to its own FieldInfo here.
					this.deltaSerializableSchema[field.Name] = field;
				}
				++index;
			}
			if (forceCustoms != null)
			{
				var enumerator = forceCustoms.GetEnumerator();
				while (enumerator.MoveNext())
				{
					// Forced names are added even when the value object has no such field.
					this.deltaSerializableSchema[enumerator.Entry.Key.ToString()] = "custom";
				}
			}
		}
		return;
	}

	public void detach()
	{
		if (attached)
		{
			attached = false;
			this.voObj = null;
			this.linkToCaller = null;
		}
		return;
	}

	/// <summary>
	/// Needs attach to have run first, because it enumerates deltaSerializableSchema. Names the
	/// delta lacks also become "custom": if the value object has fields a and b and the delta only
	/// a, then a takes the delta's value and b is "custom".
	/// </summary>
	protected override void declareSerializeSchema()
	{
		parseDeltaRemoteReflection();
		var enumerator = this.deltaSerializableSchema.GetEnumerator();
		while (enumerator.MoveNext())
		{
			var current = enumerator.Entry;
			if (current.Value.ToString() != "custom" && this.deltaReflectionProps.Contains(current.Key))
			{
				var info = this.deltaReflectionProps[current.Key] as FieldInfo;
				// Stores a snapshot of the delta's value. A null snapshot makes
				// parseSerializedDataObjToVo skip this name, while other values only act as a
				// flag, since that method reads the live field.
				this.serializableSchema[current.Key] = info.GetValue(this.target);
				continue;
			}
			this.serializableSchema[current.Key] = "custom";
		}
		return;
	}

	private void parseDeltaRemoteReflection()
	{
		this.deltaReflectionProps = new Hashtable();
		var fields = this.deltaType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		var index = 0;
		while (index < fields.Length)
		{
			var field = fields[index];
			if (this.deltaSerializableSchema.Contains(field.Name))
			{
				this.deltaReflectionProps[field.Name] = field;
			}
			++index;
		}
		return;
	}

	/// <summary>
	/// Copies into voObj and returns null, unlike the base version, which returns voObj.
	/// </summary>
	public override object getData(bool skipParseChildren = false)
	{
		this.guaranteedInit();
		this.parseSerializedDataObjToVo();
		return null;
	}

	public override Dictionary<string, object> customDataRequestGet(int deltaGuid, string fieldKey)
	{
		if (this.linkToCaller != null)
		{
			var type = this.linkToCaller.GetType();
			// Looks the method up by name on the caller's runtime type, so the caller must have a
			// public method called customDataRequestGet taking an int and a string; an overloaded
			// name makes GetMethod throw.
			return ((Dictionary<string, object>)type.GetMethod("customDataRequestGet").Invoke(this.linkToCaller, new object[]
      {
          deltaGuid,
          fieldKey
      }));
		}
		return base.customDataRequestGet(deltaGuid, fieldKey.ToString());
	}

	public override void customDataRequestSet(int deltaGuid, string fieldKey, object value)
	{
		if (this.linkToCaller != null)
		{
			var type = this.linkToCaller.GetType();
			type.GetMethod("customDataRequestSet").Invoke(this.linkToCaller, new object[]
      {
          deltaGuid,
          fieldKey,
          value
      });
		} else
		{
			base.customDataRequestSet(deltaGuid, fieldKey, value);
		}
		return;
	}

	/// <summary>
	/// Passes the delta object to the caller's removeChild; linkToCaller must be set, so this only
	/// works while attached.
	/// </summary>
	public void removeChild()
	{
		var type = this.linkToCaller.GetType();
		type.GetMethod("removeChild").Invoke(this.linkToCaller, new[]
    {
        this.target
    });
		return;
	}

	public void addChild()
	{
		var type = this.linkToCaller.GetType();
		type.GetMethod("addChild").Invoke(this.linkToCaller, new[]
    {
        this.target
    });
		return;
	}
}
