// Stand-in of the ex2D plug-in: exPlane, the base of sprites, labels and borders.
using UnityEngine;

public class exPlane : MonoBehaviour
{
	public Camera renderCamera;
	public float width;
	public float height;

	// Centred on the object, in local units.
	public Rect boundingRect
	{
		get { return new Rect(-width / 2f, -height / 2f, width, height); }
	}
}
