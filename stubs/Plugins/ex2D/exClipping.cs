// Stand-in of the ex2D plug-in: exClipping, which clips the planes added to it to its rectangle.
using System.Collections.Generic;
using UnityEngine;

public class exClipping : MonoBehaviour
{
	public List<exPlane> planes = new List<exPlane>();

	public void AddPlane(exPlane plane)
	{
		if (!planes.Contains(plane))
			planes.Add(plane);
	}

	public void Clear()
	{
		planes.Clear();
	}
}
