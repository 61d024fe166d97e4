/// <summary>
/// Ten currency source types, numbered from zero in declaration order.
/// </summary>
public enum LogCurrencySourceType
{
	Store,
	GoalComplete,
	RealMoney,
	SpeedUp,
	Tutorial,
	DailyGift,
	GemLode,
	LikingTTFB,
	UserGemGift,
	UserStarGift
}
