/*
 * Runs the in-game clock and turns it into a day percent, 0 at full light and 1 at full dark,
 * which drives object swaps, music and global shader colors. init loads the saved time of day,
 * asks AudioManager for matching music and registers TTUpdate with IntervalControl; OnDestroy
 * removes that callback. Each TTUpdate advances the clock, recomputes the percent, flips the
 * full-light and full-dark flags at the ends of the range with one AudioManager call per change,
 * and passes the percent to the DayNightObject list and the shaders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DayCycleManager : MonoSingleton<DayCycleManager> {

	public List<Material> materialList;

	public bool isAlwaysNight = false;
	public Color nightColor;
	
	/// <summary>
	/// Game time elapsed in the current cycle; dividing it by hourLength gives currentHour.
	/// </summary>
	public float currentTime;
	public float hourLength;
	public float hoursInADay;
	public float hoursToStayFullLight;
	public float hoursInANight;
	public float hoursToStayFullDark;
	
	public float timeMultiplier = 1f;

    private bool _initted;
	
	public float currentHour;
	public int currentDay;
	public float currentDayPercent;

	/// <summary>
	/// Starts at -1 so the first update always sets the shaders.
	/// </summary>
	private float lastCurrentDayPercent = -1f;

	public bool isFullLight;
	public bool isFullDark;

	public List<GameObject> fullLightObjects = new List<GameObject>();
	public List<GameObject> fullDarkObjects = new List<GameObject>();

	public List<GameObject> fullLightObjects_Low = new List<GameObject>();
	public List<GameObject> fullDarkObjects_Low = new List<GameObject>();

	public List<DayNightObject> dayNightObjects = new List<DayNightObject>();

    private double startUTCTime;

    public double currentUTCTime;
    public double lastUTCTime;

    public double lastElapsedOfflineSeconds;

    public double realSecondsSinceStart;

    public void DebugGUI()
    {
    }

	public void Loaded () {
	}

    private bool initted = false;

    void Start()
    {
        // Wall-clock start used to compute realSecondsSinceStart.
        startUTCTime = EpochUtils.getNowUTCSeconds();
    }

	public void init(Action callBack) {
        // Repeat calls skip the setup but still invoke callBack.
        if (!_initted) {
            if (GameStateDataControl.instance.dataManager.voItems!=null) {
                currentTime = GameStateDataControl.instance.dataManager.voItems.timeOfDay;
            }
            currentHour = currentTime / hourLength;
            
            timeMultiplier = MonoSingletonNoCreate<DebugManager>.instance.timeMultiplier;

            // AudioManager must already exist, since its music is chosen here.
            MonoSingletonNoCreate<AudioManager>.instance.SetWorldMusic();

            IntervalControl.registerFrameCallBack(TTUpdate,2,true);
            _initted = true;
        }
        callBack();
    }

    void OnDestroy()
    {
        IntervalControl.removeFrameCallBack(TTUpdate);
    }

    void TTUpdate (float deltaTime) {
		currentTime += deltaTime * timeMultiplier;

        currentUTCTime = EpochUtils.getNowUTCSeconds();

        realSecondsSinceStart = currentUTCTime - startUTCTime;


		currentHour = currentTime / hourLength;
		// Trace with full light 2, day 10, full dark 2 and night 8 hours: hour 1 gives 0; hour 6
		// gives (6-2)/(10-2) = 0.5; hour 11 gives 1; hour 15 gives 1 - (15-10-2)/(8-2) = 0.5.
		if (currentHour <= hoursToStayFullLight)
		{
			currentDayPercent = 0f;
		}
		else if (currentHour - hoursToStayFullLight <= hoursInADay - hoursToStayFullLight)
		{
			float dayLength = (hoursInADay - hoursToStayFullLight);
			currentDayPercent = ((currentHour - hoursToStayFullLight) / dayLength);
		}
		else if (currentHour <= (hoursInADay + hoursToStayFullDark))
		{
			currentDayPercent = 1f;
		}
		else
		{
			currentDayPercent = 1f - ((currentHour - hoursInADay - hoursToStayFullDark) / (hoursInANight - hoursToStayFullDark));
		}

		// Past day plus night hours, the clock restarts at 0 and the day counter advances; the
		// percent for this frame has already been computed.
		if (currentHour > hoursInADay + hoursInANight)
        {
            currentTime = 0f;
            currentDay++;
        }

		// Forces full dark after the clock has advanced, so time keeps running.
		if (isAlwaysNight == true)
		{
			currentDayPercent = 1f;
		}

		// Each flag changes only on the frame the percent reaches or leaves its end value, so
		// object swaps and music calls happen once per edge. Every branch deactivates the _Low
		// lists.
		if ((isFullDark == false) && (currentDayPercent == 1f))
		{
			foreach (GameObject go in fullDarkObjects)
			{
				go.SetActiveRecursively(true);
			}
			foreach (GameObject go in fullLightObjects)
			{
				go.SetActiveRecursively(false);
			}
			foreach (GameObject go in fullDarkObjects_Low)
			{
				go.SetActiveRecursively(false);
			}
			foreach (GameObject go in fullLightObjects_Low)
			{
				go.SetActiveRecursively(false);
			}
			MonoSingletonNoCreate<AudioManager>.instance.SetNightMusic();
			isFullDark = true;
		}
		else if ((isFullDark == true) && (currentDayPercent != 1f))
		{
			foreach (GameObject go in fullDarkObjects)
			{
				go.SetActiveRecursively(false);
			}
			foreach (GameObject go in fullLightObjects)
			{
				go.SetActiveRecursively(false);
			}
			foreach (GameObject go in fullDarkObjects_Low)
			{
				go.SetActiveRecursively(false);
			}
			foreach (GameObject go in fullLightObjects_Low)
			{
				go.SetActiveRecursively(false);
			}
			
			MonoSingletonNoCreate<AudioManager>.instance.SetTransitionToDayMusic();
			isFullDark = false;
		}

		if ((isFullLight == false) && (currentDayPercent == 0f))
		{
			foreach (GameObject go in fullDarkObjects)
			{
				go.SetActiveRecursively(false);
			}
			foreach (GameObject go in fullLightObjects)
			{
				go.SetActiveRecursively(true);
			}
			foreach (GameObject go in fullDarkObjects_Low)
			{
				go.SetActiveRecursively(false);
			}
			foreach (GameObject go in fullLightObjects_Low)
			{
				go.SetActiveRecursively(false);
			}
			MonoSingletonNoCreate<AudioManager>.instance.SetDayMusic();
			isFullLight = true;
		}
		else if ((isFullLight == true) && (currentDayPercent != 0f))
		{
			foreach (GameObject go in fullDarkObjects)
			{
				go.SetActiveRecursively(true);
			}
			foreach (GameObject go in fullLightObjects)
			{
				go.SetActiveRecursively(false);
			}
			foreach (GameObject go in fullDarkObjects_Low)
			{
				go.SetActiveRecursively(false);
			}
			foreach (GameObject go in fullLightObjects_Low)
			{
				go.SetActiveRecursively(false);
			}
			MonoSingletonNoCreate<AudioManager>.instance.SetTransitionToNightMusic();
			isFullLight = false;
		}

		foreach (DayNightObject item in dayNightObjects)
		{
			item.UpdatePercent(currentDayPercent);
		}

        // Shaders are written only when the percent has changed.
        if (lastCurrentDayPercent != currentDayPercent)
        {
            SetDayCycleShaders(currentDayPercent);
            lastCurrentDayPercent = currentDayPercent;
        }
	}

	/// <summary>
	/// Blends global _Color from white at 0 to nightColor at 1 (0.5 gives the midpoint) with alpha
	/// kept at 1; _GAlphaNight receives the raw value.
	/// </summary>
	public void SetDayCycleShaders(float inCycle)
	{
		Color outColor = Color.Lerp(Color.white, nightColor, inCycle);
		outColor.a = 1f;
		Shader.SetGlobalColor("_Color", outColor);
		Shader.SetGlobalFloat("_GAlphaNight", inCycle);
	}
}
