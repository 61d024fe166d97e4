/*
 * One world row from the WorldChart CSV: art, effects, music, camera size limits, a night flag and
 * an optional date range. LoadEntry copies each named column into its field.
 */
using UnityEngine;

[System.Serializable]
public class WorldDef : CSVReaderItemBase
{
	public string defName	= "-1";
	public long longDefID = -1;
	public string defID	= "-1";
	public string worldName	= "-1";
	public string seasonalArt	= "-1";
	public string topLevelArt	= "-1";
	public string worldEffects	= "-1";
	public string musicTrack	= "-1";
	public string worldXSize	= "-1";
	public string worldYSize	= "-1";
	public float cameraMinXSize = 0.0f;
	public float cameraMinYSize = 0.0f;
	public float cameraMaxXSize = 0.0f;
	public float cameraMaxYSize = 0.0f;
	public bool alwaysNight = false;
	/// <summary>
	/// A "month-day" string read by WorldData; "-1" marks the default, non-seasonal world.
	/// </summary>
	public string startDate	= "-1";
	public string endDate	= "-1";

	public WorldDef() { }

	public override void LoadEntry()
	{
		defName	= LoadString("DefName");
		defID	= LoadString("DefID");
		worldName	= LoadString("WorldName");
		seasonalArt	= LoadString("SeasonalArt");
		topLevelArt	= LoadString("TopLevelArt");
		worldEffects	= LoadString("WorldEffects");
		musicTrack	= LoadString("MusicTrack");
		cameraMinXSize	= LoadFloat("CameraMinXSize");
		cameraMinYSize	= LoadFloat("CameraMinYSize");
		cameraMaxXSize	= LoadFloat("CameraMaxXSize");
		cameraMaxYSize	= LoadFloat("CameraMaxYSize");
		alwaysNight = LoadBool("AlwaysNight");
		startDate	= LoadString("StartDate");
		endDate	= LoadString("EndDate");
	}
}
