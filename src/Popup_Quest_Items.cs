/*
 * Quest log popup that lists top-level fanfare quests that are active, or completed but not yet
 * collected, as pooled buttons in a scroller. Show refreshes the active quests and rebuilds the
 * buttons. On low quality devices Show also makes the modal background fully opaque and, once it
 * is, turns off the underground camera; Exit_Popup restores the camera. EnableThrob and
 * DisableThrob drive a starburst and a pulsing scale tween, which runs only while the popup is
 * closed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Popup_Quest_Items : Popup
{
	public GameObject buttonTemplate;
	public GameObject buttonSeparatorTemplate;
	public Rubberband_Scroller scroller;
	public TweenScale m_tweenScaleMain;
	public GameObject m_starburst;
	/// <summary>
	/// Set by the More button. Once it is true, UpdateUI hides the More button.
	/// </summary>
	public bool showAll;
	public Button buttonMore;
	public TutorialArrow arrow;
	
	public override void Show()
	{
		base.Show();
		if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
		{
			HUDManager.instance.modalPopupBG.maxAlpha = 1f;
			StartCoroutine(DisableCamera());
		}
		// A tutorial arrow is hidden and dropped when the log opens, so this popup does not show
		// it again.
		if (arrow != null)
		{
			arrow.gameObject.SetActive(false);
			arrow = null;
		}
		DisableThrob();
		UpdateUI();
	}
	
	public void HideArrow()
	{
		if (arrow != null)
		{
			arrow.gameObject.SetActive(false);
			arrow = null;
		}
	}
	
	public void EnableThrob()
	{
		// No throb runs while the popup is open or while the quest log button is disabled.
		if (shown)
		{
			DisableThrob();
			return;
		}
		if (HUDManager.instance.leftButtons.questLogBtn.disabled)
		{
			DisableThrob();
			return;
		}
		m_starburst.SetActive(true);
		m_tweenScaleMain.Reset();
		m_tweenScaleMain.Play(true);
		m_tweenScaleMain.enabled = true;
		// Tablets pulse from scale 1 to 1.2. Other devices pulse from 1.25 to 1.45.
		if (MonoSingletonNoCreate<PlatformManager>.instance.isTablet)
		{
			m_tweenScaleMain.from = new Vector3(1f, 1f, 1f);
			m_tweenScaleMain.to = new Vector3(1.2f, 1.2f, 1.2f);
		}
		else
		{
			m_tweenScaleMain.from = new Vector3(1.25f, 1.25f, 1.25f);
			m_tweenScaleMain.to = new Vector3(1.45f, 1.45f, 1.45f);
		}
	}
	
	public void DisableThrob()
	{
		m_starburst.SetActive(false);
		m_tweenScaleMain.enabled = false;
		// from and to are both set to the device's resting scale, so the tween stays still.
		if (MonoSingletonNoCreate<PlatformManager>.instance.isTablet)
		{
			m_tweenScaleMain.from = new Vector3(1f, 1f, 1f);
			m_tweenScaleMain.to = new Vector3(1f, 1f, 1f);
		}
		else
		{
			m_tweenScaleMain.from = new Vector3(1.25f, 1.25f, 1.25f);
			m_tweenScaleMain.to = new Vector3(1.25f, 1.25f, 1.25f);
		}
	}
	
	public override void UpdateUI()
	{
		if (showAll)
		{
			buttonMore.gameObject.SetActive(false);
		}
		MonoSingleton<QuestData>.instance.RefreshActiveQuests();
		RefreshQuestButtons();
	}
	
	public override void ButtonRelease(string inAction)
	{
		switch (inAction)
		{
		case "More":
			showAll = true;
			UpdateUI();
			break;
		}
		base.ButtonRelease(inAction);
	}
	
	private IEnumerator DisableCamera()
	{
		// Waits frame by frame until the background alpha is exactly 1, which the maxAlpha of 1
		// set in Show makes reachable.
		while (HUDManager.instance.modalPopupBG.sprite.color.a != 1f)
		{
			yield return null;
		}
		MonoSingletonNoCreate<Camera_Underground>.instance.camera.enabled = false;
	}
	
	public override void Exit_Popup()
	{
		if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= PlatformQualityLevel.Low)
		{
			// Stops the waiting coroutine so it cannot turn the camera off after the camera is
			// enabled again here.
			StopAllCoroutines();
			HUDManager.instance.modalPopupBG.maxAlpha = 0.4f;
			MonoSingletonNoCreate<Camera_Underground>.instance.camera.enabled = true;
		}
	}
	
	public void RefreshQuestButtons()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform buttonsGroup in scroller.buttonsGroup)
		{
			list.Add(buttonsGroup);
		}
		foreach (Transform current2 in list)
		{
			Button_QuestItem component = current2.GetComponent<Button_QuestItem>();
			if (component != null)
			{
				component.TouchUnregisterAndDespawn("Button_QuestItem");
			}
			else
			{
				Debug.LogError(current2.name + " has no Button_QuestItem component");
			}
		}
		scroller.ResetScrolling();
		foreach (QuestDef questDef in MonoSingleton<QuestData>.instance.questDefs)
		{
			// Keeps only quests whose isSubQuest is "-1" and that use fanfare. Of those it keeps
			// active quests, or completed quests that are not yet collected.
			if (!(questDef.isSubQuest == "-1") || !questDef.useFanfare || (!questDef.isActiveQuest && (!questDef.isCompleted || questDef.isCollected)))
			{
				continue;
			}
			GameObject gameObject = PoolManager.Pools["Button_QuestItem"].Spawn(buttonTemplate.transform).gameObject;
			gameObject.transform.parent = scroller.buttonsGroup;
			Button_QuestItem component2 = gameObject.GetComponent<Button_QuestItem>();
			component2.questDef = questDef;
			component2.scroller = scroller;
			component2.UpdateUI();
			string text = string.Empty;
			if (questDef.isCompleted && !questDef.isCollected)
			{
				// Completed, uncollected quests get a 0000 prefix ahead of the four-digit
				// priority. Priority 7 gives 0007, and with the prefix 00000007.
				text = "0000";
			}
			gameObject.name = text + string.Format("{0:0000}", questDef.priority) + questDef.iconName + "_" + questDef.questName;
		}
		scroller.RearrangeButtons();
	}
	
	public void RefreshPopupButtons()
	{
	}
}
