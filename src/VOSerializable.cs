/*
 * Generic base that links a serializable object to a separate value object, voObj. saveData and
 * loadData do nothing here, and getData returns voObj after init. parseSerializedDataObjToVo does
 * the copy. For each schema entry it reads the target's field of that name, or for "custom"
 * entries asks customDataRequestGet using the target's guid. It writes the value into the value
 * object's field of the same name, turning enums into ints and Unity vectors and quaternions into
 * BV types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BVModels;

public abstract class VOSerializable<T> : BaseSerializable
{
	public object voObj;
	protected Type voType;
	public Dictionary<int, ISerializable> serializableItems;
	public T voItems;
	public object linkToCaller;

	protected VOSerializable()
	{
	}

	public override void saveData(bool skipParseChildren = false)
	{
		return;
	}

	public override void loadData(delegateNetworkData callBack = null)
	{
		return;
	}

	public override void setData(object data)
	{
		this.guaranteedInit();
		this.dataLoaded(data, string.Empty);
		return;
	}

	public override void dataLoaded(object dataObj, string binary = "")
	{
		if (this.loadDataReturnCallBack != null)
		{
			this.loadDataReturnCallBack(dataObj, string.Empty);
		}
		this.loadDataReturnCallBack = null;
		return;
	}

	public override object getData(bool skipParsechildren = false)
	{
		this.guaranteedInit();
		return this.voObj;
	}

	public virtual void parseSerializedList()
	{
		var enumerator = this.serializableItems.GetEnumerator();
		while (enumerator.MoveNext())
		{
			// Calls getData on each item for its side effects and discards the results.
			enumerator.Current.Value.getData(false);
		}
		return;
	}

	protected override object parseSerializedDataObj()
	{
		return null;
	}

	public void parseSerializedDataObjToVo()
	{
		if (this.serializableSchema != null && 0 < this.serializableSchema.Count)
		{
			var guidValue = -1;
			// The guid comes from reflectionProps, so it is read only when "guid" is a non-custom
			// schema entry with a matching field; otherwise it stays -1 and every custom entry
			// throws.
			if (this.reflectionProps.ContainsKey("guid"))
			{
				guidValue = ((int)((FieldInfo)this.reflectionProps["guid"]).GetValue(this.target));
			}
			var enumerator = this.serializableSchema.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var current = enumerator.Entry;
				if (current.Value != null)
				{
					// Looked up on the value object's runtime type; the value object needs a field
					// with the same name as each non-null schema entry.
					var voField = this.voObj.GetType().GetField(current.Key.ToString(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
					object value;
					Type valueType;
					if (current.Value.ToString() == "custom")
					{
						if (0 < guidValue)
						{
							var dictionary = this.customDataRequestGet(guidValue, current.Key.ToString());
							// The entry is skipped unless the reply holds non-null "value" and
							// "type" entries.
							if (dictionary.ContainsKey("value") && dictionary.ContainsKey("type") && dictionary["value"] != null && dictionary["type"] != null)
							{
								value = dictionary["value"];
								valueType = (Type)dictionary["type"];
							} else
							{
								continue;
							}
						}
						else
						{
							throw new InvalidOperationException("BaseSerializable.parseSerializedDataObj(" + this.ToString() + "|" + this.target.ToString() + ")" + guidValue + "|" + current.Key.ToString() + ": if your serializable schem has a custom type, you must also have a guid in your serializable schema to link the custom action to its target object");
						}
					} else {
						var targetField = target.GetType().GetField(current.Key.ToString(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
						value = targetField.GetValue(target);
						// When the field holds null, its declared type decides the branch below.
						valueType = value != null ? value.GetType() : targetField.FieldType;
					}

					// Enums are stored as int, so an enum value of 2 becomes 2 and the value
					// object's field must accept an int.
					if (valueType.IsEnum)
					{
						voField.SetValue(this.voObj, Convert.ToInt32(value));
					} else if (valueType.Name == "Vector3")
					{
						var vector3 = (UnityEngine.Vector3)value;
						voField.SetValue(this.voObj, new BVVector3(vector3.x, vector3.y, vector3.z));
					} else if (valueType.Name == "Vector2")
					{
						var vector2 = (UnityEngine.Vector2)value;
						voField.SetValue(this.voObj, new BVVector2(vector2.x, vector2.y));
					} else if (valueType.Name == "Quaternion")
					{
						var rotation = (UnityEngine.Quaternion)value;
						voField.SetValue(this.voObj, new BVQuaternion(rotation.x, rotation.y, rotation.z, rotation.w));
					} else
					{
						voField.SetValue(this.voObj, value);
					}
				}
			}
		}
		return;
	}
}
