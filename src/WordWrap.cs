/*
 * Wraps text greedily, one paragraph per '\n', adding words to a line while measuring each
 * candidate in the label itself; the label's text and mesh change during measuring and are
 * restored at the end.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// Breaks text into lines no wider than a width in the label's font, measured by laying the text
/// out in the label.
/// </summary>
public static class WordWrap
{
	public static string WrapText(string inText, exSpriteFont inFont, int inMaxWidth)
	{
		if (string.IsNullOrEmpty(inText) || inFont == null || inMaxWidth <= 0)
		{
			return inText;
		}
		string oldText = inFont.text;
		StringBuilder result = new StringBuilder();
		string[] paragraphs = inText.Split('\n');
		for (int p = 0; p < paragraphs.Length; p++)
		{
			if (p > 0)
			{
				result.Append('\n');
			}
			string line = string.Empty;
			foreach (string word in paragraphs[p].Split(' '))
			{
				string candidate = line.Length == 0 ? word : line + " " + word;
				// An empty line always takes the word, so a word wider than inMaxWidth stands
				// alone unsplit.
				if (line.Length > 0 && Measure(inFont, candidate) > inMaxWidth)
				{
					result.Append(line).Append('\n');
					line = word;
				}
				else
				{
					line = candidate;
				}
			}
			result.Append(line);
		}
		inFont.text = oldText;
		// Rebuilds the mesh for the restored text, which would otherwise show the last measured
		// candidate.
		Measure(inFont, oldText);
		return result.ToString();
	}

	private static float Measure(exSpriteFont inFont, string inText)
	{
		inFont.text = inText;
		MeshFilter meshFilter = inFont.GetComponent<MeshFilter>();
		inFont.ForceUpdateMesh(meshFilter != null ? meshFilter.mesh : null);
		return inFont.boundingRect.width;
	}
}
