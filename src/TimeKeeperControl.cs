/*
 * Detects a device clock that has gone back by comparing it with the last system time saved in
 * global data. Outside the player's own den the check passes at once. If the saved time is more
 * than 300 seconds ahead of the current UTC time, the infraction count grows by one, the gap is
 * added to the running total and failCallBack receives the gap; otherwise passCallBack runs.
 * Exactly one of the two callbacks runs per call.
 */
using System;

public class TimeKeeperControl
{
	public static void checkTimeInfractions(Action passCallBack, delegateTimeKeeperCheck failCallBack) {
		if (UserControl.IsMyDen == false) {
			passCallBack();
			return;
		}
		
		double currentTS = ((GlobalDataManager)GlobalDataControl.instance.dataManager).voItems.lastSystemTime;
		// Outside the prod environment a debug flag adds 25000 seconds to the saved time; with
		// saved and current time both 1000 the gap is 25000, which fails.
		if (ConfControl.environment != "prod" && MonoSingletonNoCreate<DebugManager>.instance.fakeTimeCheat) {
			currentTS += 25000;
		}
		if (EpochUtils.getNowUTCSeconds() < currentTS)
		{
			//300 seconds = 5 minutes allowance. No point noting clock differences for under this.
			if ((currentTS - EpochUtils.getNowUTCSeconds()) > 300) {
				// Example: saved 10600 and now 10000 give 600, over 300, so the count rises by one
				// and 600 is added to the total.
				double difference  = currentTS - EpochUtils.getNowUTCSeconds();
				((GlobalDataManager)GlobalDataControl.instance.dataManager).voItems.timeInfractionCount += 1;
				((GlobalDataManager)GlobalDataControl.instance.dataManager).voItems.timeInfractionAmount += difference;
				UnityEngine.Debug.Log("CHEATER CHEATER CHEATER CHEATER difference:" + difference);
				UnityEngine.Debug.Log("CHEATER CHEATER CHEATER CHEATER amount:" + ((GlobalDataManager)GlobalDataControl.instance.dataManager).voItems.timeInfractionAmount);
				UnityEngine.Debug.Log("CHEATER CHEATER CHEATER CHEATER count :" + ((GlobalDataManager)GlobalDataControl.instance.dataManager).voItems.timeInfractionCount);
				failCallBack(difference);
				return;
			}
		}
		passCallBack();
	}
	
	/// <summary>
	/// 6 * 3600 = 21600 seconds, six hours of accumulated gap.
	/// </summary>
	public const double infractionAmountThreshold = 6 * 3600;
	public const int infractionCountThreshold = 3;
}
