/*
 * Popup for the selected plant patch that shows its growth state, time left and a progress bar,
 * and lets the player pick a grown plant or pay stars to finish growing. Show caches the patch and
 * its plant def from Zone's selection, tracks an analytics card and registers TTUpdate as a frame
 * callback, which Hide removes. TTUpdate refreshes the countdown and the stored timeLeft, and the
 * finish-now paths turn that value into a star cost. Finishing takes two steps: the confirmation
 * queues a yes/no dialog, and the yes answer charges the stars.
 */
using System;
using UnityEngine;

public class Popup_PlantPatch_Edit : Popup
{
	public exSpriteFont labelState;
	public exSpriteFont labelTimeLeft;
	public Button buttonPickPull;
	public Button buttonFinishNow;
	public exSpriteFont labelPickPull;
	public ProgressBar timeLeftProgressBar;
	public TextureLoader iconLoader;
	
	private TimeSpan timeLeftSpan;
	/// <summary>
	/// State seen at the last Show or UpdateUI. When the state changes from it, UpdateUI tracks a
	/// new analytics card.
	/// </summary>
	private PlantPatchCurrentState lastUpdatePlantPatchState;
	/// <summary>
	/// Patch captured when the confirmation dialog is queued, so the yes answer acts on that patch
	/// even if the zone selection has changed since.
	/// </summary>
	private Transform selectedPlantPatchTrans;
	/// <summary>
	/// Seconds of growth left, as last computed by TTUpdate. Every star cost in this popup is
	/// derived from it.
	/// </summary>
	private double timeLeft;
	
	private InventoryItemDef plantDef;
	private PlantPatch cPlantPatch;
	
	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
		case "Pick":
			if (Zone.instance.selectedPlantPatch != null)
			{
				AnalyticsControl.trackEvent("/farm#pick#" + getPlantName());
				PlantPatch component4 = Zone.instance.selectedPlantPatch.gameObject.GetComponent<PlantPatch>();
				// Only a paid or fully grown patch is picked. Other states are ignored here.
				switch (component4.state)
				{
				case PlantPatchCurrentState.PaidPlant:
				case PlantPatchCurrentState.FullGrownPlant:
					component4.Pick();
					break;
				}
			}
			break;
		case "FinishNowConfirmation":
			if (Zone.instance.selectedPlantPatch != null)
			{
				selectedPlantPatchTrans = Zone.instance.selectedPlantPatch;
				int num = PlayerData.instance.CalculateStarCost(timeLeft);
				MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(new SequentialPopupItem
				{
					seqType = SequentialPopupType.YesNoDialog,
					dialogText = "Use " + num + " Star" + ((num <= 1) ? string.Empty : "s") + " to finish growing?",
					yesNoOption = "FinishNow",
					targetResponder = this
				});
				AnalyticsControl.pushModal();
				AnalyticsControl.trackModal("/farm#speedUpYesNo#" + getPlantName(), false);
			}
			break;
		case "YesFinishNow":
			if (selectedPlantPatchTrans != null)
			{
				PlantPatch component = selectedPlantPatchTrans.gameObject.GetComponent<PlantPatch>();
				// A plant that finished growing while the dialog was open is not charged.
				// Returning here also skips the base ButtonRelease call.
				if (component.state == PlantPatchCurrentState.FullGrownPlant)
				{
					Debug.Log("*** NOT CHARGING STARS TO FINISH BECAUSE IT IS FINISHED ALREADY!");
					return;
				}
				int num2 = PlayerData.instance.CalculateStarCost(timeLeft);
				// ShowFinishConfirmation is passed to CanAfford. When it is invoked, it queues the
				// confirmation dialog again.
				if (PlayerData.instance.CanAfford(null, true, 0, num2, ShowFinishConfirmation))
				{
					AudioManager.PlaySound("Star Used");
					AnalyticsControl.trackEvent("/farm#speedUpYes#" + getPlantName());
					AnalyticsControl.popModal();
					component.FinishGrowingNow(PlayerData.instance.CalculateStarCost(timeLeft));
				}
			}
			break;
		case "NoFinishNow":
			AnalyticsControl.trackEvent("/farm#speedUpNo#" + getPlantName());
			AnalyticsControl.popModal();
			break;
		}
		base.ButtonRelease(inAction);
	}
	
	public void ShowFinishConfirmation()
	{
		ButtonRelease("FinishNowConfirmation");
	}
	
	public override void UpdateUI()
	{
		// cPlantPatch is null when no patch was selected, so it is checked before each read.
		if (cPlantPatch != null && cPlantPatch.state != lastUpdatePlantPatchState)
		{
			string analyticsURI = getAnalyticsURI();
			if (!(analyticsURI == string.Empty))
			{
				AnalyticsControl.trackCard(analyticsURI);
			}
		}
		if (cPlantPatch != null)
		{
			lastUpdatePlantPatchState = cPlantPatch.state;
			// Only the growing state changes widgets here. A fully grown patch clears the zone's
			// selection instead.
			switch (cPlantPatch.state)
			{
			case PlantPatchCurrentState.GrowingPlant:
				buttonPickPull.gameObject.SetActiveRecursively(false);
				buttonFinishNow.gameObject.SetActiveRecursively(true);
				labelTimeLeft.gameObject.active = true;
				timeLeftProgressBar.gameObject.SetActiveRecursively(true);
				buttonPickPull.audioTouchRelease = "bv_tabSelect";
				break;
			case PlantPatchCurrentState.FullGrownPlant:
				Zone.instance.SelectTouchable(null);
				break;
			}
		}
	}
	
	private void TTUpdate(float deltaTime)
	{
		PlantPatch plantPatch = cPlantPatch;
		// Skips the patch when its state is the enum's default value or PaidPlant.
		if (plantPatch != null && plantPatch.state != 0 && plantPatch.state != PlantPatchCurrentState.PaidPlant)
		{
			labelState.text = "Growing...";
			float growthTime = plantPatch.growthTime;
			timeLeft = growthTime - plantPatch.timeSincePlanted;
			// Fraction of growth still remaining. For example, a growthTime of 600 with 150
			// seconds since planting gives a timeLeft of 450 and a fraction of 0.75.
			float percentage = (float)(timeLeft / growthTime);
			timeLeftSpan = TimeSpan.FromSeconds(timeLeft);
			string text = EpochUtils.timeSpanToFormattedDateString(timeLeftSpan);
			labelTimeLeft.text = text + " left";
			timeLeftProgressBar.percentage = percentage;
			timeLeftProgressBar.InitProgressBarOnSelect();
			int num = PlayerData.instance.CalculateStarCost(timeLeft);
			if (plantPatch.state == PlantPatchCurrentState.GrowingPlant)
			{
				buttonFinishNow.gameObject.SetActiveRecursively(true);
				buttonPickPull.gameObject.SetActiveRecursively(false);
			}
			else
			{
				buttonPickPull.gameObject.SetActiveRecursively(true);
				buttonFinishNow.gameObject.SetActiveRecursively(false);
				buttonPickPull.Enable(false);
			}
		}
		base.Update();
	}
	
	public override void Show()
	{
		// Records whether the popup was already shown before base.Show. A card is pushed only on a
		// first show and is just tracked again otherwise.
		bool flag = shown;
		base.Show();
		if (Zone.instance.selectedPlantPatch != null)
		{
			cPlantPatch = Zone.instance.selectedPlantPatch.gameObject.GetComponent<PlantPatch>();
			plantDef = cPlantPatch.plantDef;
		}
		else
		{
			cPlantPatch = null;
			plantDef = null;
		}
		if (cPlantPatch != null)
		{
			lastUpdatePlantPatchState = cPlantPatch.state;
		}
		if (plantDef != null)
		{
			iconLoader.SetTextureAndReload(plantDef.iconName);
		}
		UpdateUI();
		if (!flag)
		{
			AnalyticsControl.pushCard();
		}
		AnalyticsControl.trackCard(getAnalyticsURI());
		// Registered on every Show and removed by Hide.
		IntervalControl.registerFrameCallBack(TTUpdate, 2);
	}
	
	public override void Hide()
	{
		AnalyticsControl.popCard();
		IntervalControl.removeFrameCallBack(TTUpdate);
		base.Hide();
	}
	
	private string getAnalyticsURI()
	{
		string result = string.Empty;
		if (cPlantPatch == null)
		{
			return result;
		}
		switch (cPlantPatch.state)
		{
		case PlantPatchCurrentState.GrowingPlant:
			result = "/farm#growing#";
			break;
		case PlantPatchCurrentState.FullGrownPlant:
			result = "/farm#harvest#";
			break;
		default:
			// States other than growing and fully grown give an empty URI, and UpdateUI then skips
			// tracking.
			return string.Empty;
		}
		result += getPlantName();
		return result;
	}
	
	private string getPlantName()
	{
		return plantDef.inGameName;
	}
}
