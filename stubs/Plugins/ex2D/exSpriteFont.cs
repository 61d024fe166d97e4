// Stand-in of the ex2D plug-in: exSpriteFont, a bitmap-font label.
using UnityEngine;

public class exSpriteFont : exPlane
{
	// Fixed glyph metrics stand in for the font: each character advances charWidth, each line lineHeight.
	const float charWidth = 12f;
	const float lineHeight = 24f;

	public Color topColor = new Color(1f, 1f, 1f, 1f);
	public Color botColor = new Color(1f, 1f, 1f, 1f);
	string _text = string.Empty;
	bool _dirty = true;

	public string text
	{
		get { return _text; }
		set { _text = value ?? string.Empty; _dirty = true; }
	}

	// The size (and so boundingRect) follows the text only when the mesh is rebuilt, as in ex2D.
	public void ForceUpdateMesh(Mesh mesh)
	{
		string[] lines = _text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = Mathf.Max(longest, line.Length);
		width = longest * charWidth;
		height = lines.Length * lineHeight;
		_dirty = false;
	}

	void LateUpdate()
	{
		if (_dirty)
			ForceUpdateMesh(null);
	}
}
