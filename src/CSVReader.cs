/*
 * Turns a chart asset into one T per data row. Parse splits the text into rows of cells, and
 * LoadCSV maps each cell to its header and lets the new item read it through LoadEntry.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Reads a chart: comma-separated, first row the headers, cells may be quoted with "" to hold
/// commas, quotes ("") or line breaks. Blank lines are skipped.
/// </summary>
public static class CSVReader<T> where T : CSVReaderItemBase, new()
{
	public static List<T> LoadCSV(TextAsset csv)
	{
		List<T> items = new List<T>();
		if (csv == null)
		{
			Debug.LogError("CSVReader: no chart for " + typeof(T).Name);
			return items;
		}

		List<List<string>> rows = Parse(csv.text);
		if (rows.Count == 0)
		{
			return items;
		}
		List<string> headers = rows[0];
		for (int r = 1; r < rows.Count; r++)
		{
			Dictionary<string, string> row = new Dictionary<string, string>();
			for (int c = 0; c < headers.Count; c++)
			{
				// Short rows get empty cells for the missing columns, extra cells are dropped, and
				// a repeated header keeps the later column.
				row[headers[c]] = c < rows[r].Count ? rows[r][c] : string.Empty;
			}
			T item = new T();
			item.SetRow(row);
			item.LoadEntry();
			// The row is cleared after loading, so a later Load call on the item warns and reads
			// "".
			item.SetRow(null);
			items.Add(item);
		}
		return items;
	}

	private static List<List<string>> Parse(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		// Without this, a leading byte order mark would stick to the first header.
		text = text.TrimStart('\uFEFF');
		List<string> row = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		bool cellWasQuoted = false;
		int i = 0;
		while (i <= text.Length)
		{
			// The loop runs one step past the end and reads a newline there, so the last cell and
			// row are kept even without a trailing line break.
			char ch = i < text.Length ? text[i] : '\n';
			if (quoted)
			{
				// A doubled quote inside a quoted cell is one literal quote; skipping the second
				// keeps it from closing the cell.
				if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"')
				{
					cell.Append('"');
					i++;
				}
				else if (ch == '"' || i == text.Length)
				{
					quoted = false;
				}
				else
				{
					cell.Append(ch);
				}
			}
			else if (ch == '"')
			{
				quoted = true;
				cellWasQuoted = true;
			}
			else if (ch == ',')
			{
				// Quoted cells keep their spaces; unquoted ones are trimmed.
				row.Add(cellWasQuoted ? cell.ToString() : cell.ToString().Trim());
				cell.Length = 0;
				cellWasQuoted = false;
			}
			else if (ch == '\n' || ch == '\r')
			{
				row.Add(cellWasQuoted ? cell.ToString() : cell.ToString().Trim());
				cell.Length = 0;
				cellWasQuoted = false;
				// A row of one empty cell is a blank line and is skipped.
				if (row.Count > 1 || row[0].Length > 0)
				{
					rows.Add(row);
				}
				row = new List<string>();
				// CRLF counts as one break, so no blank row appears between the two characters.
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
				{
					i++;
				}
			}
			else
			{
				cell.Append(ch);
			}
			i++;
		}
		return rows;
	}
}
