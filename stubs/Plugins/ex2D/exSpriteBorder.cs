// Stand-in of the ex2D plug-in: exSpriteBorder, a nine-sliced sprite sized by width and height.
using UnityEngine;

public class exSpriteBorder : exPlane
{
	public Color color = new Color(1f, 1f, 1f, 1f);
}
