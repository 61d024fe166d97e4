// Stand-in of the ex2D plug-in: exSprite, a sprite drawn from an atlas element.
using UnityEngine;

public class exSprite : exPlane
{
	public Color color = new Color(1f, 1f, 1f, 1f);
	public exAtlas atlas;
	public int index = -1;

	public void SetSprite(exAtlas atlas, int index)
	{
		this.atlas = atlas;
		this.index = index;
	}
}
