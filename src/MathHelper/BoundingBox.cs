/*
 * Axis-aligned box held as min and max corners, compared per axis by CollisionHelper.
 */
using UnityEngine;

namespace MathHelper
{
	public struct BoundingBox
	{
		public Vector3 min;
		public Vector3 max;

		public BoundingBox(Vector3 inMin, Vector3 inMax)
		{
			min = inMin;
			max = inMax;
		}
	}
}
