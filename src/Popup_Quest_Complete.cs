/*
 * Fanfare popup for a finished quest, filled from questDef, which must be set before Show. Show
 * tracks a modal, ducks the music for 4.5 seconds and fills in the icon, title and rewards.
 */
using UnityEngine;

public class Popup_Quest_Complete : Popup
{
	public QuestDef questDef;
	public TextureLoader iconLoader;
	public exSpriteFont labelGems;
	public exSpriteFont labelXP;
	public GameObject iconGems;
	public GameObject iconStars;
	
	public override void Start()
	{
		base.Start();
	}
	
	public override void Show()
	{
		AnalyticsControl.trackModal("/popup#goalComplete/" + questDef.defName);
		base.Show();
		MonoSingletonNoCreate<AudioManager>.instance.SetMusicDuckTime(4.5f);
		UpdateUI();
	}
	
	public override void UpdateUI()
	{
		iconLoader.SetTextureAndReload(questDef.iconName);
		titleLabel.text = questDef.questName;
		// Stars take the place of gems when the quest gives any. Both share labelGems, so a quest
		// giving 3 stars shows 3 next to the star icon.
		if (questDef.giveStars > 0)
		{
			iconStars.SetActive(true);
			iconGems.SetActive(false);
			labelGems.text = questDef.giveStars.ToString();
		}
		else
		{
			iconStars.SetActive(false);
			iconGems.SetActive(true);
			labelGems.text = questDef.giveGems.ToString();
		}
		labelXP.text = questDef.giveExp.ToString();
	}
}
