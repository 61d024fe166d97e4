/*
 * Holds one furniture color row's name, hex ID and HSV values, and the RGB Color derived from them
 * when the row loads.
 */
using UnityEngine;
using System;

[System.Serializable]
public class FurnitureColorDef : CSVReaderItemBase {

	public string defName = "-1";
	public long longDefID = (long)-1;
	public string defID = "-1";
		
	public float h;
	public float s;
	public float v;
	public Color color;
		
    public FurnitureColorDef(){}

	public override void LoadEntry ()
	{
		defName = LoadString("DefName");
		defID = LoadString("DefID");
		h = LoadInt("H");
		s = LoadInt("S");
		v = LoadInt("V");
		int r, g, b;
		// H goes in unscaled while S and V are divided by 255, so an S of 255 becomes 1; the
		// integer r, g, b results are divided by 255 again to build the Color.
		ColorUtils.HsvToRgb((float)h, (float)s / 255f, (float)v / 255f, out r, out g, out b);
		color = new Color ((float)r / 255f, (float)g / 255f, (float)b / 255f);
	}
}
