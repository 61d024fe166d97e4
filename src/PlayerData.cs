/*
 * Keeps the player's currencies, experience, level, inventory and flag bits, and turns them into
 * game effects. Init loads the level and dig-layer charts once; gameStateInit then copies the
 * restored PlayerDataState in and derives the level from experience. That needs Init's charts
 * first: before them levelDefs holds only what was serialised, empty by default, which gives level
 * 0. Level changes feed updateLevelLimits, which sets maxBunnies and which grid rows may be dug.
 * Purchases go through CanAfford, payFor (which logs each currency change) and the inventory
 * methods, and writeState copies everything but the derived values back into the save record.
 */
using System;
using System.Collections.Generic;
using BVModels;
using UnityEngine;

/// <summary>
/// The player's currencies, experience and level, inventory and flags. Saved through
/// PlayerDataControl; restored from it in gameStateInit.
/// </summary>
public class PlayerData : MonoBehaviour
{
	/// <summary>
	/// Awake points this at the newest PlayerData; OnDestroy clears it only while it still points
	/// at the object being destroyed, so destroying an older copy leaves a newer one registered.
	/// </summary>
	public static PlayerData instance = null;

	public TextAsset csvLevelChart;
	public TextAsset csvDigLayerChart;
	// Indexed by level; a level missing from the chart stays null.
	public LevelDef[] levelDefs = new LevelDef[0];
	/// <summary>
	/// Sorted by layerID in Init, but SetDigLimitsToLevel indexes it by position: entry 0 governs
	/// rows 0 to 7, entry 1 rows 8 to 15, and so on.
	/// </summary>
	public DigLayerDef[] digLayerDefs = new DigLayerDef[0];
	public exSpriteFont[] digLayerLabels = new exSpriteFont[6];
	public GameObject floatingTextPrefab;

	/// <summary>
	/// Derived, not saved: gameStateInit and AddExperience recompute it from experience, and
	/// writeState leaves it out.
	/// </summary>
	public int level = 1;
	public int gems;
	public int stars;
	public int starGifts;
	/// <summary>
	/// Replaced by the current level's bunnyCount in updateLevelLimits; keeps its last value when
	/// that level has no chart row.
	/// </summary>
	public int maxBunnies = 2;
	public int maxFurniture = 100;
	public int numTTOpenOrResume;
	public List<InventoryItem> inventoryItemList = new List<InventoryItem>();

	private int _experience;
	/// <summary>
	/// One bit per PlayerFlag value, saved and restored whole as playerFlags; nothing here clears a
	/// bit.
	/// </summary>
	private int _playerFlags;
	private string _newsVersionSeen = "0";
	/// <summary>
	/// Set on the first Init even when the debug switch skips the chart load, so a later call never
	/// loads the charts.
	/// </summary>
	private bool _initted;

	public int experience
	{
		get { return _experience; }
		set { _experience = value; }
	}

	public string newsVersionSeen
	{
		get { return _newsVersionSeen; }
		set { _newsVersionSeen = value; }
	}

	/// <summary>
	/// A new list on each read, of the plant patch group's direct children that carry a PlantPatch;
	/// empty when there is no zone or group.
	/// </summary>
	public IEnumerable<PlantPatch> plantPatches
	{
		get
		{
			List<PlantPatch> patches = new List<PlantPatch>();
			if (Zone.instance != null && Zone.instance.plantPatchesGroup != null)
			{
				foreach (Transform child in Zone.instance.plantPatchesGroup)
				{
					PlantPatch patch = child.GetComponent<PlantPatch>();
					if (patch != null)
					{
						patches.Add(patch);
					}
				}
			}
			return patches;
		}
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	#region init

	public void Init(Action callBack)
	{
		if (!_initted)
		{
			_initted = true;
			// With dontReloadCSVs set, whatever levelDefs and digLayerDefs were serialised on the
			// component stay in use.
			if (!DebugManager.instance.dontReloadCSVs)
			{
				csvLevelChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "LevelChart");
				csvDigLayerChart = AssetBundleControl.instance.GetBundledTextAsset("CSVCharts", "DigLayerChart");
				loadLevelChart(CSVReader<LevelDef>.LoadCSV(csvLevelChart));
				digLayerDefs = CSVReader<DigLayerDef>.LoadCSV(csvDigLayerChart).ToArray();
				// Sorting puts the layers in layerID order so that array position matches depth
				// for SetDigLimitsToLevel.
				Array.Sort(digLayerDefs, (a, b) => a.layerID.CompareTo(b.layerID));
			}
		}
		// callBack runs on every call, the repeated ones included.
		callBack();
	}

	private void loadLevelChart(List<LevelDef> defs)
	{
		// Sizes the array to the highest level in the chart plus one so levels index it directly.
		// Example: rows for levels 1, 2 and 5 give length 6, with slots 0, 3 and 4 left null; a
		// level listed twice keeps its last row.
		int top = 0;
		foreach (LevelDef def in defs)
		{
			top = Mathf.Max(top, def.level);
		}
		levelDefs = new LevelDef[top + 1];
		foreach (LevelDef def in defs)
		{
			levelDefs[def.level] = def;
		}
	}

	/// <summary>
	/// Takes the restored player state; a new player starts with the state's defaults.
	/// </summary>
	public void gameStateInit(Action callBack)
	{
		// With no record the fields keep their current values, and the level below is still
		// recomputed from the current experience.
		PlayerDataState state = PlayerDataControl.instance.dataManager.voItems;
		if (state != null)
		{
			_experience = state.experience;
			gems = state.gems;
			stars = state.stars;
			starGifts = state.starGifts;
			numTTOpenOrResume = state.numTTOpenOrResume;
			_playerFlags = state.playerFlags;
			_newsVersionSeen = state.newsVersionSeen;
			// The list is replaced, not merged, so whatever was held before is dropped.
			inventoryItemList = new List<InventoryItem>();
			if (state.inventory != null && state.inventory.serializableItems != null)
			{
				foreach (InventoryItemObj obj in state.inventory.serializableItems)
				{
					InventoryItemDef def = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(obj.defID);
					// An item whose def is unknown is skipped, so it is also missing from the next
					// save written by writeState.
					if (def == null)
					{
						Debug.LogWarning("PlayerData.gameStateInit() unknown inventory def " + obj.defID);
						continue;
					}
					InventoryItem item = new InventoryItem();
					item.itemDef = def;
					item.ownedNumber = obj.ownedNumber;
					item.bunnyName = obj.bunnyName;
					item.bunnyEnergy = obj.bunnyEnergy;
					item.bunnyExperience = obj.bunnyExperience;
					item.Init(obj.guid);
					inventoryItemList.Add(item);
				}
			}
		}
		// The level is derived only after experience is restored; then the level's limits and the
		// HUD are refreshed.
		level = GetLevelFromExperienceAmt(_experience);
		updateLevelLimits();
		UpdatePlayerUI();
		callBack();
	}

	/// <summary>
	/// Copies the player into the save record.
	/// </summary>
	public void writeState(PlayerDataState state)
	{
		state.experience = _experience;
		state.gems = gems;
		state.stars = stars;
		state.starGifts = starGifts;
		state.numTTOpenOrResume = numTTOpenOrResume;
		state.playerFlags = _playerFlags;
		state.newsVersionSeen = _newsVersionSeen;
		// A fresh inventory record replaces the old one, so items removed since the last save drop
		// out of it.
		state.inventory = new InventoryState();
		foreach (InventoryItem item in inventoryItemList)
		{
			InventoryItemObj obj = new InventoryItemObj();
			obj.defID = item.itemDef.defID;
			obj.guid = item.guid;
			obj.ownedNumber = item.ownedNumber;
			obj.bunnyName = item.bunnyName;
			obj.bunnyEnergy = item.bunnyEnergy;
			obj.bunnyExperience = item.bunnyExperience;
			state.inventory.serializableItems.Add(obj);
		}
	}

	#endregion

	#region experience and levels

	public void UpdatePlayerUI()
	{
		HUD_TopBar topBar = MonoSingleton<HUD_TopBar>.instance;
		if (topBar != null)
		{
			topBar.UpdatePlayerUI();
		}
	}

	/// <summary>
	/// The level follows the experience both ways. Each level gained queues a level-up popup unless
	/// showLevelUp is false.
	/// </summary>
	public void AddExperience(int amount, bool showLevelUp = true)
	{
		// Experience is clamped at zero; a negative amount can lower the level, and then no popup
		// is queued.
		_experience = Mathf.Max(0, _experience + amount);
		int newLevel = GetLevelFromExperienceAmt(_experience);
		if (showLevelUp)
		{
			// One popup per level crossed, counted from the old level before it is updated: going
			// from level 3 to 5 queues popups for 4 and 5.
			for (int reached = level + 1; reached <= newLevel; reached++)
			{
				SequentialPopupItem popupItem = new SequentialPopupItem();
				popupItem.seqType = SequentialPopupType.LevelUp;
				popupItem.value = reached;
				MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(popupItem, false);
			}
		}
		if (newLevel != level)
		{
			level = newLevel;
			updateLevelLimits();
		}
		UpdatePlayerUI();
	}

	public void AddExperienceWithText(int amount, Vector3 worldPos)
	{
		AddExperience(amount);
		showFloatingText("+" + amount + " XP", worldPos);
	}

	public int GetExperienceNeededForLevel(int inLevel)
	{
		// Levels outside the chart or missing from it need int.MaxValue, which no experience total
		// reaches.
		if (inLevel < 0 || inLevel >= levelDefs.Length || levelDefs[inLevel] == null)
		{
			return int.MaxValue;
		}
		return levelDefs[inLevel].requiredExperience;
	}

	public int GetLevelFromExperienceAmt(int exp)
	{
		// Picks the highest-indexed chart level whose requirement is at most exp, with the first
		// defined level as the floor. It doesn't stop at the first level out of reach, so
		// requirements are expected to rise with level. Example: levels 1, 2 and 3 needing 0, 100
		// and 250 with exp 120 give 2; exp -5 gives 1; an empty chart gives 0.
		int result = -1;
		for (int i = 0; i < levelDefs.Length; i++)
		{
			if (levelDefs[i] == null)
			{
				continue;
			}
			if (result < 0 || levelDefs[i].requiredExperience <= exp)
			{
				result = i;
			}
		}
		return Mathf.Max(result, 0);
	}

	private void updateLevelLimits()
	{
		if (level < levelDefs.Length && levelDefs[level] != null)
		{
			maxBunnies = levelDefs[level].bunnyCount;
		}
		// Dig limits need a loaded zone grid; without one only maxBunnies changes.
		if (Zone.instance != null && Zone.instance.zoneGrid != null)
		{
			SetDigLimitsToLevel();
		}
	}

	/// <summary>
	/// Rows are diggable down to the deepest dig layer the level has reached (eight rows a layer).
	/// </summary>
	public void SetDigLimitsToLevel()
	{
		ZoneGridElement[,] grid = Zone.instance.zoneGrid.grid;
		for (int x = 0; x <= grid.GetUpperBound(0); x++)
		{
			for (int y = 0; y <= grid.GetUpperBound(1); y++)
			{
				ZoneGridElement element = grid[x, y];
				if (element != null)
				{
					// Eight rows per layer, so row 19 is in layer 2. Rows below the last defined
					// layer can't be dug.
					int layer = y / 8;
					element.allowDigging = layer < digLayerDefs.Length && digLayerDefs[layer].requiredLevel <= level;
				}
			}
		}
	}

	public void SetLayerLabelsVisibility(bool visible)
	{
		foreach (exSpriteFont label in digLayerLabels)
		{
			if (label != null)
			{
				label.gameObject.SetActive(visible);
			}
		}
	}

	#endregion

	#region currencies

	public void AddGems(int amount, bool animate = false, float delay = 0f)
	{
		// No lower bound here, unlike SubtractStars; the counter animation runs only for gains and
		// only when the top bar exists.
		gems += amount;
		if (animate && amount > 0 && MonoSingleton<HUD_TopBar>.instance != null)
		{
			MonoSingleton<HUD_TopBar>.instance.setGemCounter(amount, delay);
		}
		UpdatePlayerUI();
	}

	public void AddGemsWithText(int amount, Vector3 worldPos, bool animate, float delay)
	{
		AddGems(amount, animate, delay);
		showFloatingText("+" + amount, worldPos);
	}

	public void AddStars(int amount, bool animate = false, float delay = 0f)
	{
		stars += amount;
		if (animate && amount > 0 && MonoSingleton<HUD_TopBar>.instance != null)
		{
			MonoSingleton<HUD_TopBar>.instance.setStarCounter(amount, delay);
		}
		UpdatePlayerUI();
	}

	public void SubtractStars(int amount)
	{
		// Subtracting more than the player holds leaves 0.
		stars = Mathf.Max(0, stars - amount);
		UpdatePlayerUI();
	}

	public void AddStarGifts(int amount)
	{
		starGifts += amount;
	}

	public void SubtractStarGifts(int amount)
	{
		starGifts = Mathf.Max(0, starGifts - amount);
	}

	/// <summary>
	/// One star for every started ten minutes left.
	/// </summary>
	public int CalculateStarCost(double secondsLeft)
	{
		// Zero or negative time is free.
		if (secondsLeft <= 0)
		{
			return 0;
		}
		// Example: 600 seconds cost 1 star, 601 cost 2, and half a second still costs 1.
		return Mathf.Max(1, (int)Math.Ceiling(secondsLeft / 600.0));
	}

	/// <summary>
	/// The item's store price plus the extras; a null def checks the extras only. When short and
	/// asked to, tells the player which currency is missing.
	/// </summary>
	public bool CanAfford(InventoryItemDef def, bool showNoMoneyPopup = false, int extraGems = 0, int extraStars = 0, Action retry = null)
	{
		// The extras may be negative; BuyDecoration passes the replaced decoration's price that
		// way, so a refund lowers what is needed.
		int needGems = extraGems + (def != null ? def.storeCost : 0);
		int needStars = extraStars + (def != null ? def.storeStarCost : 0);
		bool shortGems = needGems > gems;
		bool shortStars = needStars > stars;
		if (!shortGems && !shortStars)
		{
			return true;
		}
		if (showNoMoneyPopup)
		{
			SequentialPopupItem popupItem = new SequentialPopupItem();
			popupItem.seqType = SequentialPopupType.NoMoney;
			popupItem.titleText = "Uh Oh!";
			// Names whichever currency is short, or both; retry goes to the popup as its OK
			// callback.
			popupItem.dialogText = "You need more " + (shortGems && shortStars ? "Gems and Stars" : (shortGems ? "Gems" : "Stars")) + "!";
			popupItem.okReleasedCallback = retry;
			MonoSingleton<SequentialPopupManager>.instance.QueuePopupItem(popupItem, false);
		}
		return false;
	}

	/// <summary>
	/// Star-store items are bought with real money through the store; anything else is paid in
	/// gems and stars and goes into the inventory.
	/// </summary>
	public void BuyItem(InventoryItemDef def, Action<bool> onComplete)
	{
		// Star-store items skip the gem and star check; onComplete is handed straight to the
		// purchase.
		if (def.itemType == InventoryType.StarStore)
		{
			MonoSingleton<UnibillControl>.instance.PurchaseProduct(def.starAppleID, onComplete);
			return;
		}
		if (!CanAfford(def, true))
		{
			if (onComplete != null)
			{
				onComplete(false);
			}
			return;
		}
		// Payment comes only after CanAfford has passed, and before the item is added.
		payFor(def);
		AddInventoryItemWithDefID(def.defID);
		CountType boughtType = CountType.Invalid;
		// Bunnies and furniture also get an owned count; plants and seed packets only a bought
		// count; other types get none.
		switch (def.itemType)
		{
		case InventoryType.Bunny:
			boughtType = CountType.BunnyBought;
			CountData.instance.IncrementCount(def.defID, CountType.BunnyOwned);
			break;
		case InventoryType.Furniture:
			boughtType = CountType.FurnitureBought;
			CountData.instance.IncrementCount(def.defID, CountType.FurnitureOwned);
			break;
		case InventoryType.Plant:
		case InventoryType.SeedPacket:
			boughtType = CountType.PlantBought;
			break;
		}
		if (boughtType != CountType.Invalid)
		{
			CountData.instance.IncrementCount(def.defID, boughtType);
		}
		// An empty value or -1 means buying advances no quest.
		if (!string.IsNullOrEmpty(def.storeBuyQuest) && def.storeBuyQuest != "-1")
		{
			MonoSingleton<QuestData>.instance.IncrementQuestWithID(def.storeBuyQuest);
		}
		if (onComplete != null)
		{
			onComplete(true);
		}
	}

	/// <summary>
	/// Pays for a decoration painted at worldPos; the decoration it replaces is refunded.
	/// </summary>
	public bool BuyDecoration(InventoryItemDef newDef, Vector3 worldPos, InventoryItemDef replacedDef)
	{
		// The replaced decoration's price is refunded in full. Example: with 60 gems, replacing a
		// 30-gem decoration by an 80-gem one, CanAfford needs 50 and passes, and the player ends
		// with 60 + 30 - 80 = 10.
		int refundGems = replacedDef != null ? replacedDef.storeCost : 0;
		int refundStars = replacedDef != null ? replacedDef.storeStarCost : 0;
		if (!CanAfford(newDef, true, -refundGems, -refundStars))
		{
			return false;
		}
		if (refundGems > 0)
		{
			gems += refundGems;
			LoggingControl.logCurrencyAction(LogCurrencyType.Gems, refundGems, gems, LogCurrencySourceType.Store, LogCurrencySourceId.Decor, replacedDef.defID);
		}
		if (refundStars > 0)
		{
			stars += refundStars;
			LoggingControl.logCurrencyAction(LogCurrencyType.Stars, refundStars, stars, LogCurrencySourceType.Store, LogCurrencySourceId.Decor, replacedDef.defID);
		}
		// Nothing is added to the inventory; decoration purchases are only paid for and counted.
		payFor(newDef);
		if (newDef.storeCost > 0)
		{
			showFloatingText("-" + newDef.storeCost, worldPos);
		}
		CountType boughtType = CountData.instance.GetCountTypeFromDecorationType(newDef.decorationType, true);
		if (boughtType != CountType.Invalid)
		{
			CountData.instance.IncrementCount(newDef.defID, boughtType);
		}
		return true;
	}

	private void payFor(InventoryItemDef def)
	{
		LogCurrencySourceId source = currencySource(def.itemType);
		// Zero costs are skipped so no empty currency actions are logged.
		if (def.storeCost != 0)
		{
			gems -= def.storeCost;
			LoggingControl.logCurrencyAction(LogCurrencyType.Gems, -def.storeCost, gems, LogCurrencySourceType.Store, source, def.defID);
		}
		if (def.storeStarCost != 0)
		{
			stars -= def.storeStarCost;
			LoggingControl.logCurrencyAction(LogCurrencyType.Stars, -def.storeStarCost, stars, LogCurrencySourceType.Store, source, def.defID);
		}
		UpdatePlayerUI();
	}

	/// <summary>
	/// Types not listed, such as SmoothMove and StarStore, log under None.
	/// </summary>
	private static LogCurrencySourceId currencySource(InventoryType type)
	{
		switch (type)
		{
		case InventoryType.Bunny:
			return LogCurrencySourceId.Bunny;
		case InventoryType.Decoration:
			return LogCurrencySourceId.Decor;
		case InventoryType.Plant:
			return LogCurrencySourceId.Food;
		case InventoryType.SeedPacket:
			return LogCurrencySourceId.Seed;
		case InventoryType.Furniture:
			return LogCurrencySourceId.Furniture;
		default:
			return LogCurrencySourceId.None;
		}
	}

	#endregion

	#region inventory

	public InventoryItem GetInventoryItem(string defID)
	{
		// Returns the first match; items that don't stack can have several entries with the same
		// defID.
		foreach (InventoryItem item in inventoryItemList)
		{
			if (item.itemDef != null && item.itemDef.defID == defID)
			{
				return item;
			}
		}
		return null;
	}

	/// <summary>
	/// SmoothMove items stack on one entry; every other item is an entry of its own.
	/// </summary>
	public void AddInventoryItemWithDefID(string defID, bool updateUI = false, int guid = -1)
	{
		InventoryItemDef def = MonoSingleton<ItemData>.instance.GetItemDefWithDefID(defID);
		if (def == null)
		{
			Debug.LogWarning("PlayerData.AddInventoryItemWithDefID() unknown def " + defID);
			return;
		}
		// Only SmoothMove items stack onto an existing entry; the first one still creates the
		// entry below.
		InventoryItem stacked = def.itemType == InventoryType.SmoothMove ? GetInventoryItem(defID) : null;
		if (stacked != null)
		{
			stacked.ownedNumber++;
		}
		else
		{
			InventoryItem item = new InventoryItem();
			item.itemDef = def;
			item.ownedNumber = 1;
			if (def.itemType == InventoryType.Bunny)
			{
				// A new bunny gets a random name from its species.
				item.bunnyName = BreedData.instance.GetSpeciesDefWithID(def.bunnySpeciesID).GetRandomName();
			}
			item.Init(guid);
			inventoryItemList.Add(item);
		}
		if (updateUI)
		{
			UpdatePlayerUI();
		}
	}

	/// <summary>
	/// Copies the live bunny's name, energy, experience and guid, so putting it away keeps them;
	/// each call adds a separate entry.
	/// </summary>
	public void AddBunnyInventoryItem(FSMBunny bunny, bool updateUI)
	{
		InventoryItem item = new InventoryItem();
		item.itemDef = bunny.itemDef;
		item.ownedNumber = 1;
		item.bunnyName = bunny.name;
		item.bunnyEnergy = bunny.energy;
		item.bunnyExperience = bunny.experience;
		item.Init(bunny.guid);
		inventoryItemList.Add(item);
		if (updateUI)
		{
			UpdatePlayerUI();
		}
	}

	/// <summary>
	/// A stacked item loses one from its stack; null is ignored.
	/// </summary>
	public void RemoveInventoryItem(InventoryItem item, bool updateUI = false)
	{
		if (item == null)
		{
			return;
		}
		// A SmoothMove stack of one is removed outright rather than left at zero.
		if (item.itemDef != null && item.itemDef.itemType == InventoryType.SmoothMove && item.ownedNumber > 1)
		{
			item.ownedNumber--;
		}
		else
		{
			inventoryItemList.Remove(item);
		}
		if (updateUI)
		{
			UpdatePlayerUI();
		}
	}

	public void GiveAllInventory()
	{
		ItemData itemData = MonoSingleton<ItemData>.instance;
		// Decorations and star-store items are not included; each def is added once and missing
		// arrays are skipped.
		foreach (InventoryItemDef[] defs in new InventoryItemDef[][] { itemData.veggieDefs, itemData.seedDefs, itemData.furnitureDefs, itemData.bunnyDefs })
		{
			if (defs == null)
			{
				continue;
			}
			foreach (InventoryItemDef def in defs)
			{
				AddInventoryItemWithDefID(def.defID);
			}
		}
		UpdatePlayerUI();
	}

	#endregion

	#region flags

	public bool IsPlayerFlagSet(PlayerFlag flag)
	{
		// C# masks an int shift count to five bits, so only flag values 0 to 31 map to distinct
		// bits.
		return (_playerFlags & (1 << (int)flag)) != 0;
	}

	public void SetPlayerFlag(PlayerFlag flag)
	{
		_playerFlags |= 1 << (int)flag;
	}

	public bool HasPutCollectedABug()
	{
		return IsPlayerFlagSet(PlayerFlag.CollectedBug);
	}

	public bool HasPutAwayABunny()
	{
		return IsPlayerFlagSet(PlayerFlag.PutBunnyAway);
	}

	#endregion

	private void showFloatingText(string text, Vector3 worldPos)
	{
		if (floatingTextPrefab == null)
		{
			return;
		}
		// The text is set after instantiation; a copy without FloatingText or a sprite font keeps
		// the prefab's text.
		GameObject textObject = (GameObject)Instantiate(floatingTextPrefab, worldPos, Quaternion.identity);
		FloatingText floatingText = textObject.GetComponent<FloatingText>();
		if (floatingText != null && floatingText.spriteFont != null)
		{
			floatingText.spriteFont.text = text;
		}
	}
}
