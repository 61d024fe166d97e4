// QuestComplete is the default: QuestDef.CollectReward queues items without a type.
public enum SequentialPopupType
{
	QuestComplete = 0,
	Gift,
	LevelUp,
	TutorialDialog,
	TutorialDialogNoOk,
	YesNoDialog,
	NoMoney,
	StarGiftFromFriend,
	GemsGiftFromFriend,
	StarGiftToShare,
	SplashSingleButton,
	SplashAlertNoCloseButton,
	StarRewardFromFacebookAction,
	DailyBonus
}
