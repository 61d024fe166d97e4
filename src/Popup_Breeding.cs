/*
 * Shows the progress of a breeding dance floor and sells skipping the wait for stars. Show records
 * the selected floor and registers TTUpdate with IntervalControl, which refreshes the bar, the
 * time label and timeLeft; Hide removes it. The finish-now flow queues a yes/no dialog with this
 * popup as the target, then the Yes and No cases charge or reselect the floor stored by that step.
 */
using UnityEngine;
using System;

public class Popup_Breeding : Popup {
		private DanceFloor cDanceFloor;

		public ProgressBar timeLeftProgressBar;
		public exSpriteFont labelTimeLeft;
		public Button buttonFinishNow;

		private DanceFloor selectedDanceFloor;

		/// <summary>
		/// Seconds still to wait, refreshed by TTUpdate and used to price finishing early.
		/// </summary>
		private double timeLeft;

		public override void UpdateUI ()
		{

		}

		private void TTUpdate (float deltaTime)
		{
				// Only a floor in the Breeding state updates; otherwise the last values stay on
				// screen.
				if (cDanceFloor != null && cDanceFloor.state == DanceFloorStateEnum.Breeding) {
						float okidoki = cDanceFloor.breedTime;
						timeLeft = okidoki - cDanceFloor.timeSinceStartedBreeding;
						// The bar empties as time passes: breedTime 600 and 150 s elapsed give
						// timeLeft 450 and a percentage of 0.75.
						double pct = timeLeft / okidoki;
			
						TimeSpan time = TimeSpan.FromSeconds (timeLeft);
						timeLeftProgressBar.percentage = (float)pct;
						timeLeftProgressBar.InitProgressBarOnSelect ();
						labelTimeLeft.text = EpochUtils.timeSpanToFormattedDateString (time);
				}
		}

		public override void Show ()
		{
				if (Zone.instance.selectedFurniture != null) {
						cDanceFloor = Zone.instance.selectedFurniture.gameObject.GetComponent<DanceFloor> ();
				} else {
						cDanceFloor = null;
				}

				base.Show ();
				UpdateUI ();
				IntervalControl.registerFrameCallBack (TTUpdate, 10, true);
		}

		public override void Hide ()
		{
				IntervalControl.removeFrameCallBack (TTUpdate);
				base.Hide ();
		}

		public override void ButtonRelease (string inAction)
		{
				switch (inAction) {
				case "BreedStop":
						Debug.Log ("BreedCancel");

						selectedDanceFloor = Zone.instance.selectedFurniture.GetComponent<DanceFloor> ();
						selectedDanceFloor.CancelBreeding ();

						break;
				case "FinishNowConfirmation":
						if (Zone.instance.selectedFurniture != null) {
								selectedDanceFloor = Zone.instance.selectedFurniture.GetComponent<DanceFloor> ();

								if (selectedDanceFloor != null) {
										// The star count used in the dialog text comes from
										// timeLeft at this moment; a cost of 1 reads "Star", 3
										// reads "Stars".
										int totalCost = PlayerData.instance.CalculateStarCost (timeLeft);

										SequentialPopupManager.instance.QueuePopupItem (new SequentialPopupItem () {
												seqType = SequentialPopupType.YesNoDialog,
												dialogText = "Use " + (totalCost) + " Star" + (totalCost > 1 ? "s" : string.Empty) + " to finish breeding?",
												yesNoOption = "FinishNow",
												targetResponder = this
										}, false);

										// The analytics modal opened here is closed by the
										// YesFinishNow or NoFinishNow case.
										AnalyticsControl.pushModal ();
										AnalyticsControl.trackModal ("/danceFloor#speedUpYesNo", false);
								}
						}

						break;
				case "YesFinishNow":

						if (selectedDanceFloor != null) {
								// A floor that already holds an egg is not charged, and the return
								// also skips base.ButtonRelease.
								if (selectedDanceFloor.hasEgg) {
										Debug.Log ("*** NOT CHARGING FOR SPEEDING UP DANCEFLOOR because it's already done!");

										return;
								}

								int totalCost2 = PlayerData.instance.CalculateStarCost (timeLeft);

								// ShowFinishConfirmation is passed as the callback and reruns the
								// confirmation step; the cost is recalculated from the current
								// timeLeft.
								if (PlayerData.instance.CanAfford (null, true, 0, totalCost2, ShowFinishConfirmation)) {
										AudioManager.PlaySound ("Star Used");

										AnalyticsControl.trackEvent ("/danceFloor#speedUpYes");
										AnalyticsControl.popModal ();

										selectedDanceFloor.FinishBreedingNow (PlayerData.instance.CalculateStarCost (timeLeft));
								}
						}

						break;
				case "NoFinishNow":
						if (selectedDanceFloor != null) {
								AnalyticsControl.trackEvent ("/danceFloor#speedUpNo");
								AnalyticsControl.popModal ();

								Zone.instance.SelectTouchable (selectedDanceFloor.gameObject.GetComponent<DanceFloor> ());
						}

						break;
				}
				
				base.ButtonRelease (inAction);
		}

		/// <summary>
		/// Reopens the confirmation dialog by sending the FinishNowConfirmation command through
		/// ButtonRelease.
		/// </summary>
		public void ShowFinishConfirmation ()
		{
				ButtonRelease ("FinishNowConfirmation");
		}

		public override void Exit_Popup ()
		{
		}
}
