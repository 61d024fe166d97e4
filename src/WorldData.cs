/*
 * Keeps the world definitions loaded from the WorldChart CSV. By world name it picks either a
 * seasonal definition whose date range covers today or a default one. The static instance is set
 * in Awake and cleared in OnDestroy.
 */
using System;
using UnityEngine;

public class WorldData : MonoBehaviour
{
	public static WorldData instance = null;
	public TextAsset csvWorldChart;
	public WorldDef[] worldDefs = new WorldDef[0];

	public bool initted = false;

	public WorldData() {}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	/// <summary>
	/// Loads the chart once unless dontReloadCSVs is set; callBack runs on every call.
	/// </summary>
	public void init(System.Action callBack)
	{
		if(!initted)
		{
			if(!DebugManager.instance.dontReloadCSVs)
			{
				csvWorldChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "WorldChart");
				LoadCSVWorldChart();
			}
			initted = true;
		}

		callBack();
	}

	// Methods
	public WorldDef GetWorldDefWithName(string inName)
	{
		// Get most recent date
		double currentSeconds = EpochUtils.getNowUTCSeconds();
		int month = EpochUtils.secondsToMonth(currentSeconds);
		int day = EpochUtils.secondsToDay(currentSeconds);

		// The first matching entry with startDate "-1" becomes the default, and the first dated
		// entry whose range covers today is returned at once.
		WorldDef tmpDef = null;
		foreach(WorldDef worldDef in worldDefs)
		{
			if(worldDef.worldName == inName)
			{
				if(tmpDef == null && worldDef.startDate == "-1")
				{
					tmpDef = worldDef;
				}
				else if(worldDef.startDate != "-1")
				{
					// Dates are "month-day" strings.
					string[] tmpStart = worldDef.startDate.Split(char.Parse("-"));
					string[] tmpEnd = worldDef.endDate.Split(char.Parse("-"));
					int seasonStartMonth = Convert.ToInt32(tmpStart[0]);
					int seasonstartDay = Convert.ToInt32(tmpStart[1]);
					int seasonEndMonth = Convert.ToInt32(tmpEnd[0]);
					int seasonEndDay = Convert.ToInt32(tmpEnd[1]);
					DateTime seasonStart = new DateTime(DateTime.Now.Year, seasonStartMonth, seasonstartDay);
					// A season whose end month comes before its start month ends next year. For
					// "12-1" to "1-15" on January 10, today is before December 1, so both bounds
					// move back a year and the range December 1 to January 15 matches.
					DateTime seasonEnd = new DateTime((seasonEndMonth < seasonStartMonth ? DateTime.Now.Year + 1 : DateTime.Now.Year), seasonEndMonth, seasonEndDay);
					DateTime nowDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
					// A season spanning the new year may have started last year
					if(seasonEndMonth < seasonStartMonth && nowDate < seasonStart)
					{
						seasonStart = seasonStart.AddYears(-1);
						seasonEnd = seasonEnd.AddYears(-1);
					}
					// Check if today is within the season
					if(nowDate >= seasonStart && nowDate <= seasonEnd)
					{
						Debug.Log("WorldData: Using seasonal world " + worldDef.defName);
						return worldDef;
					}
				}
			}
		}

		if(tmpDef == null)
		{
			Debug.LogError("Cannot find World Definition with name: " + inName);
			return null;
		}

		Debug.Log("WorldData: Using default world " + tmpDef.defName);
		return tmpDef;
	}

	// CSV Loader
	public void LoadCSVWorldChart()
	{
		worldDefs = CSVReader<WorldDef>.LoadCSV(csvWorldChart).ToArray();
	}
}
