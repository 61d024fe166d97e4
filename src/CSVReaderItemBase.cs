using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One row of a chart. CSVReader hands the row in, then LoadEntry reads the cells by header name.
/// </summary>
[System.Serializable]
public abstract class CSVReaderItemBase
{
	[System.NonSerialized]
	private Dictionary<string, string> _row;

	internal void SetRow(Dictionary<string, string> row)
	{
		_row = row;
	}

	public virtual void LoadEntry()
	{
	}

	/// <summary>
	/// The cell's text, trimmed; "" (with a warning) when the chart has no such column.
	/// </summary>
	protected string LoadString(string col)
	{
		string value;
		if (_row == null || _row.TryGetValue(col, out value) == false)
		{
			Debug.LogWarning("CSV: missing column " + col + " for " + GetType().Name);
			return string.Empty;
		}
		return value;
	}

	/// <summary>
	/// An empty cell reads as -1, the charts' mark for "none".
	/// </summary>
	protected int LoadInt(string col)
	{
		string value = LoadString(col);
		int result;
		if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		float f;
		if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
		{
			return (int)f;
		}
		return -1;
	}

	protected float LoadFloat(string col)
	{
		float result;
		if (float.TryParse(LoadString(col), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		return -1f;
	}

	/// <summary>
	/// TRUE/true/1/yes count as true; anything else as false.
	/// </summary>
	protected bool LoadBool(string col)
	{
		string value = LoadString(col).ToLowerInvariant();
		return value == "true" || value == "1" || value == "yes";
	}
}
