/*
 * Abstract base for objects that describe their serializable fields in a schema table.
 * guaranteedInit fills each missing piece in turn. It sets the target, which defaults to the
 * object itself, and its type. It fills the schema through the overridable declareSerializeSchema
 * and maps schema names to FieldInfo through parseReflection. getData, setData, loadData and
 * parseDataToSave all call it first. Schema entries whose value is "custom" are skipped by
 * reflection and left to overrides of customDataRequestGet and customDataRequestSet, whose base
 * versions throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public abstract class BaseSerializable : ISerializable
{
	/// <summary>
	/// Maps a field name to a value; the string "custom" marks fields served through the custom
	/// request methods instead of reflection.
	/// </summary>
	public Hashtable serializableSchema;
	protected Hashtable reflectionProps;
	protected Type myType;
	protected delegateNetworkData loadDataReturn;
	protected delegateNetworkData loadDataReturnCallBack;
	protected bool reflectionParsed;
	public int stateId = -1;
	public object target;
	/// <summary>
	/// -1 means unset; VOSerializable reads a "guid" field by reflection, and a value of 0 or less
	/// there makes every custom schema entry throw.
	/// </summary>
	public int guid = -1;
	protected ArrayList customSchemaTypes;

	public BaseSerializable()
	{
		return;
	}

	public object getTarget()
	{
		return this.target;
	}

	/// <summary>
	/// Each step runs only when its piece is missing, so repeated calls are cheap. The order
	/// matters: declareSerializeSchema may read target, and parseReflection needs myType and a
	/// filled schema. A schema still empty after declaration is declared again on every call.
	/// </summary>
	public virtual void guaranteedInit()
	{
		if (this.target == null)
		{
			this.target = this;
		}
		if (this.myType == null)
		{
			this.myType = this.target.GetType();
		}
		if (this.serializableSchema == null)
		{
			this.serializableSchema = new Hashtable();
		}
		if (this.serializableSchema.Count <= 0)
		{
			this.declareSerializeSchema();
		}
		if (!this.reflectionParsed)
		{
			this.parseReflection();
		}
		return;
	}

	public abstract void saveData(bool skipParseChildren = false);

	protected virtual object parseDataToSave(bool skipParseChildren = false)
	{
		this.guaranteedInit();
		var result = this.parseSerializedDataObj();
		return result;
	}

	protected abstract object parseSerializedDataObj();

	public virtual void loadData(delegateNetworkData callBack = null)
	{
		this.guaranteedInit();
		return;
	}

	public virtual void setData(object data)
	{
		this.guaranteedInit();
		this.dataLoaded(data, string.Empty);
		return;
	}

	/// <summary>
	/// The callback is cleared after one call, so it fires at most once per registration; the
	/// binary argument is ignored and an empty string is passed on.
	/// </summary>
	public virtual void dataLoaded(object dataObj, string binary = "")
	{
		if (this.loadDataReturnCallBack != null)
		{
			this.loadDataReturnCallBack(dataObj, string.Empty);
		}
		this.loadDataReturnCallBack = null;
		return;
	}

	public virtual object getData(bool skipParseChildren = false)
	{
		this.guaranteedInit();
		var result = this.parseSerializedDataObj();
		return result;
	}

	public virtual Dictionary<string, object> customDataRequestGet(int deltaGuid, string fieldKey)
	{
		throw new InvalidOperationException("BaseSerializable.customDataRequestGet(" + this.ToString() + "|" + this.target.ToString() + ":" + deltaGuid + ", " + fieldKey + ") If you have a \"custom\" data type in your serializable map you have to override customDataRequestGet(string fieldKey) to service data requests! ");
	}

	public virtual void customDataRequestSet(int deltaGuid, string fieldKey, object value)
	{
		throw new InvalidOperationException("BaseSerializable.customDataRequestSet(" + this.ToString() + "|" + this.target.ToString() + ":" + deltaGuid + ", " + fieldKey + ") If you have a \"custom\" data type in your serializable map you have to override customDataRequestSet(string fieldKey) to service data requests! ");
	}

	/// <summary>
	/// First collects the names whose schema value is "custom". It then maps each instance field of
	/// myType, public or not, whose name is in the schema but not custom, to its FieldInfo.
	/// </summary>
	protected void parseReflection()
	{
		if (this.reflectionParsed)
		{
			return;
		}
		this.customSchemaTypes = new ArrayList();
		if (this.serializableSchema != null && 0 < this.serializableSchema.Count)
		{
			var enumerator = this.serializableSchema.GetEnumerator();
			while (enumerator.MoveNext())
			{
				var current = enumerator.Entry;
				if (current.Value != null && current.Value.ToString() == "custom")
				{
					this.customSchemaTypes.Add(current.Key.ToString());
				}
			}
		}
		this.reflectionParsed = true;
		this.reflectionProps = new Hashtable();
		var fields = this.myType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		var index = 0;
		while (index < fields.Length)
		{
			var field = fields[index];
			if (this.serializableSchema.Contains(field.Name) && !this.customSchemaTypes.Contains(field.Name))
			{
				this.reflectionProps[field.Name] = field;
			}
			++index;
		}
		return;
	}
	/// <summary>
	/// Decides from the first non-null element only: true if it is a BaseSerializable, false
	/// otherwise, and false for empty or all-null arrays. Example: [null, "a", aSerializable] gives
	/// false because "a" is found first. Any dimension string other than "[,]" or "[]" throws.
	/// </summary>
	protected bool arrayBaseSerializableCheck(object arrayObject, string arrayDimensions)
	{
		var row = 0;
		if (arrayDimensions == "[,]")
		{
			// Scans row by row, so the first non-null element is the lowest row, then the lowest
			// column.
			var array = (object[,])arrayObject;
			var length = array.GetLength(0);
			var length2 = array.GetLength(1);
			while (row < length)
			{
				var column = 0;
				while (column < length2)
				{
					var item = array[row, column];
					if (item != null)
					{
						if (item is BaseSerializable)
						{
							return true;
						}
						return false;
					}
					++column;
				}
				++row;
			}
		} else if (arrayDimensions == "[]")
		{
			var enumerator = ((object[])arrayObject).GetEnumerator();
			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;
				if (current != null)
				{
					if (current is BaseSerializable)
					{
						return true;
					}
					return false;
				}
			}
		} else
		{
			throw new InvalidOperationException("BaseSerializable.arrayBaseSerializableCheck(" + this.ToString() + "|" + this.target.ToString() + "- unkown array type:" + arrayDimensions);
		}
		return false;
	}

	/// <summary>
	/// The default leaves the schema empty, so parseReflection maps no fields.
	/// </summary>
	protected virtual void declareSerializeSchema()
	{
		return;
	}
}
