/// <summary>
/// Seven inventory actions, numbered from zero in declaration order.
/// </summary>
public enum LogInvAction
{
	Sell,
	DailyGift,
	PlaceInWorldOrFeed,
	PlaceInInventoryOrHarvestOrRemove,
	PlaceOnFurnitureInertOrSpeedUp,
	PlaceOnFurnitureRestOrHarvestRotten,
	PlaceOnGemDigOrHarvestBonus
}
