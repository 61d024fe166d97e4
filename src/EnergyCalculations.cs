/*
 * Converts a furniture item's per-minute energy rates into amounts for a span of seconds, scaled
 * by the day cycle's time multiplier. The id and Furniture overloads resolve to the item
 * definition and defer to the definition-based methods. Per-second rates are cached by defID.
 */
using System.Collections.Generic;

/// <summary>
/// class that handles math calculations related to the furniture energy mechanic or production timers
/// </summary>
public class EnergyCalculations
{
	private static Dictionary<string, float> cachedEneryCalculations = new Dictionary<string, float>();
	public static float getEnergyExhaustedPerSecond(string furnitureId)
	{
		return getEnergyExhaustedPerSecond(MonoSingleton<ItemData>.instance.GetItemDefWithDefID(furnitureId));
	}

	public static float getEnergyExhaustedPerSecond(Furniture furnitureObj)
	{
		return getEnergyExhaustedPerSecond(furnitureObj.itemDef);
	}

	public static float getEnergyExhaustedPerSecond(InventoryItemDef furnitureItemDef)
	{
		// Entries are only added once SceneControl.gameFullyLoaded is true, and a cached rate
		// keeps the time multiplier that was in effect when it was first computed.
		if (!cachedEneryCalculations.ContainsKey(furnitureItemDef.defID) && SceneControl.gameFullyLoaded)
		{
			cachedEneryCalculations[furnitureItemDef.defID] = calculateAmountOfEnergyTransferedFromSeconds(1.0f, furnitureItemDef);
		}
		return cachedEneryCalculations[furnitureItemDef.defID];
	}

	public static float calculateAmountOfEnergyTransferedFromSeconds(float timeWorked, string furnitureId, float standardGainPerMinute = 0)
	{
		return calculateAmountOfEnergyTransferedFromSeconds(timeWorked, MonoSingleton<ItemData>.instance.GetItemDefWithDefID(furnitureId), standardGainPerMinute);
	}

	public static float calculateAmountOfEnergyTransferedFromSeconds(float timeWorked, Furniture furnitureObj, float standardGainPerMinute = 0)
	{
		return calculateAmountOfEnergyTransferedFromSeconds(timeWorked, furnitureObj.itemDef, standardGainPerMinute);
	}

	/// <summary>
	/// the main method which calculates the gains and energy exhausted of a given item over a specific amount of time
	/// </summary>
	public static float calculateAmountOfEnergyTransferedFromSeconds(float timeWorked, InventoryItemDef furnitureItemDef, float standardGainPerMinute = 0)
	{
		// A non-negative gem rate takes priority and returns energy used. Otherwise a non-negative
		// energy gain rate is used, and if both rates are negative the result is 0.
		if (furnitureItemDef.furnitureGemsGainedPerMinute >= 0)
		{
			// For example, 30 s with a multiplier of 2 and 6 energy used per minute gives 30 × 2 ×
			// 0.1 = 6.
			return (timeWorked * MonoSingleton<DayCycleManager>.instance.timeMultiplier * (furnitureItemDef.furnitureEnergyUsedPerMinute / 60f));
		}
		else if (furnitureItemDef.furnitureEnergyGainedPerMinute >= 0)
		{
			return (timeWorked * MonoSingleton<DayCycleManager>.instance.timeMultiplier * (furnitureItemDef.furnitureEnergyGainedPerMinute / 60f + standardGainPerMinute / 60f));
		}

		return 0;
	}
}
