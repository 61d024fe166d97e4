using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Furniture where two bunnies dance to breed. Two bunnies on the floor make it ready
/// (BreedStart); StartBreeding rolls the baby's species and runs the breed timer; when it runs out
/// the bunnies leave and an egg of that species sits on the floor until it hatches.
/// </summary>
public class DanceFloor : Furniture
{
	/// <summary>
	/// Breed time factor by speed upgrade level: each level takes a quarter off.
	/// </summary>
	private static readonly float[] speedFactors = new float[] { 1f, 0.75f, 0.5f, 0.25f };

	public DanceFloorStateEnum state = DanceFloorStateEnum.Empty;
	public string speciesId = "-1";
	public int eggReservedGuid = -1;
	public float breedTime;
	public double timeSinceStartedBreeding;
	public int upgradeSpeedLevel;
	public int musicTrackID;
	public Vector3 eggOffset = new Vector3(0f, 0.5f, 0f);

	private Egg _egg;
	private List<FSMBunny> _dancers = new List<FSMBunny>();

	public bool hasEgg
	{
		get { return _egg != null; }
	}

	/// <summary>
	/// The dancing bunnies by arrival: key 0 is the first parent of the breeding roll.
	/// </summary>
	public Dictionary<int, FSMBunny> getInteractBunnies()
	{
		UpdateDancers();
		Dictionary<int, FSMBunny> bunnies = new Dictionary<int, FSMBunny>();
		for (int i = 0; i < _dancers.Count; i++)
		{
			bunnies[i] = _dancers[i];
		}
		return bunnies;
	}

	/// <summary>
	/// A second bunny may join only if the species chart has a combo of the bunny already dancing
	/// with the habitat of the new one.
	/// </summary>
	public bool CanCurrentBunnyDanceWithDef(BreedSpeciesDef inDef)
	{
		UpdateDancers();
		if (_dancers.Count == 0)
		{
			return true;
		}
		BreedSpeciesDef firstDef = _dancers[0].breedSpeciesDef;
		if (firstDef == null || inDef == null)
		{
			return false;
		}
		foreach (BreedSpeciesCombo combo in firstDef.combos)
		{
			if (combo.secondHabitatID == inDef.habitatID)
			{
				return true;
			}
		}
		return false;
	}

	public override void AddedInteractBunny()
	{
		base.AddedInteractBunny();
		UpdateDancers();
		if (state == DanceFloorStateEnum.Empty && _dancers.Count >= 2 && !hasEgg)
		{
			SetState(DanceFloorStateEnum.BreedStart);
		}
	}

	public override void RemovedInteractBunny()
	{
		base.RemovedInteractBunny();
		UpdateDancers();
		if (state == DanceFloorStateEnum.BreedStart && _dancers.Count < 2)
		{
			SetState(DanceFloorStateEnum.Empty);
		}
	}

	/// <summary>
	/// Charges the breeding cost in gems unless inFree, and rolls the species of the baby.
	/// </summary>
	public void StartBreeding(bool inFree)
	{
		Dictionary<int, FSMBunny> bunnies = getInteractBunnies();
		if (state != DanceFloorStateEnum.BreedStart || bunnies.Count < 2)
		{
			Debug.LogWarning("DanceFloor: cannot start breeding in state " + state + " with " + bunnies.Count + " bunnies");
			return;
		}
		BreedSpeciesDef babyDef = BreedData.instance.CombineSpecies(bunnies[0].breedSpeciesDef, bunnies[1].breedSpeciesDef);
		if (babyDef == null)
		{
			return;
		}
		if (!inFree)
		{
			int cost = BreedData.instance.breedingCost;
			PlayerData.instance.AddGems(-cost);
			LoggingControl.logCurrencyAction(LogCurrencyType.Gems, -cost, PlayerData.instance.gems, LogCurrencySourceType.Store, LogCurrencySourceId.Bunny, babyDef.defID);
		}
		speciesId = babyDef.defID;
		eggReservedGuid = MonoSingletonNoCreate<NetworkControl>.instance.guidControl.requestGUID("normal");
		timeSinceStartedBreeding = 0;
		breedTime = CalculateBreedTime(babyDef);
		zone.numFetusesInWorld++;
		SetState(DanceFloorStateEnum.Breeding);
		AudioManager.PlaySound("Breed Start", transform.position);
		IncrementTutorialQuest("0x512bd78f001c02d1");
		PlayerData.instance.UpdatePlayerUI();
	}

	/// <summary>
	/// Stops the dance and drops the rolled baby; the gems are not returned.
	/// </summary>
	public void CancelBreeding()
	{
		if (state != DanceFloorStateEnum.Breeding)
		{
			return;
		}
		zone.numFetusesInWorld--;
		speciesId = "-1";
		eggReservedGuid = -1;
		timeSinceStartedBreeding = 0;
		UpdateDancers();
		SetState(_dancers.Count >= 2 ? DanceFloorStateEnum.BreedStart : DanceFloorStateEnum.Empty);
		zone.SelectTouchable(null);
		PlayerData.instance.UpdatePlayerUI();
	}

	public void FinishBreedingNow(int inStarCost)
	{
		if (state != DanceFloorStateEnum.Breeding || PlayerData.instance.stars < inStarCost)
		{
			return;
		}
		PlayerData.instance.SubtractStars(inStarCost);
		LoggingControl.logCurrencyAction(LogCurrencyType.Stars, -inStarCost, PlayerData.instance.stars, LogCurrencySourceType.SpeedUp, LogCurrencySourceId.Bunny, speciesId);
		FinishBreeding();
	}

	public void UpgradeSpeed(int inStarCost)
	{
		if (upgradeSpeedLevel >= speedFactors.Length - 1 || PlayerData.instance.stars < inStarCost)
		{
			return;
		}
		PlayerData.instance.SubtractStars(inStarCost);
		LoggingControl.logCurrencyAction(LogCurrencyType.Stars, -inStarCost, PlayerData.instance.stars, LogCurrencySourceType.SpeedUp, LogCurrencySourceId.Furniture, itemDef.defID);
		upgradeSpeedLevel++;
		if (state == DanceFloorStateEnum.Breeding)
		{
			breedTime = CalculateBreedTime(BreedData.instance.GetSpeciesDefWithID(speciesId));
		}
		FurnitureDataControl.instance.autoSave(this);
	}

	public void initState(int inState, string inSpeciesId, int inEggReservedGuid)
	{
		initState((DanceFloorStateEnum)inState, inSpeciesId, inEggReservedGuid);
	}

	/// <summary>
	/// Restores a saved floor after its dancing bunnies have been put back on it.
	/// </summary>
	public void initState(DanceFloorStateEnum inState, string inSpeciesId, int inEggReservedGuid)
	{
		speciesId = inSpeciesId;
		eggReservedGuid = inEggReservedGuid;
		if (inState == DanceFloorStateEnum.Breeding)
		{
			BreedSpeciesDef babyDef = BreedData.instance.GetSpeciesDefWithID(speciesId);
			if (babyDef == null)
			{
				inState = DanceFloorStateEnum.Empty;
			}
			else
			{
				if (breedTime <= 0)
				{
					breedTime = CalculateBreedTime(babyDef);
				}
				zone.numFetusesInWorld++;
			}
		}
		if (inState != DanceFloorStateEnum.Breeding)
		{
			UpdateDancers();
			inState = _dancers.Count >= 2 && !hasEgg ? DanceFloorStateEnum.BreedStart : DanceFloorStateEnum.Empty;
		}
		state = inState;
	}

	public void attachEggToDanceFloor(Egg inEgg)
	{
		if (inEgg == null)
		{
			return;
		}
		_egg = inEgg;
		inEgg.danceFloor = this;
		inEgg.danceFloorGuid = guid;
		inEgg.transform.position = new Vector3(transform.position.x + eggOffset.x, transform.position.y + eggOffset.y, inEgg.zDepth);
	}

	/// <summary>
	/// Called by the egg once it has hatched.
	/// </summary>
	public void DetachEgg(Egg inEgg)
	{
		if (_egg == inEgg)
		{
			_egg = null;
			UpdateDancers();
			SetState(_dancers.Count >= 2 ? DanceFloorStateEnum.BreedStart : DanceFloorStateEnum.Empty);
		}
	}

	/// <summary>
	/// Advances the breed timer; the egg is laid once it reaches breedTime. Also used to credit
	/// the time the game was closed.
	/// </summary>
	public void AddBreedingTime(double inSeconds)
	{
		if (state != DanceFloorStateEnum.Breeding)
		{
			return;
		}
		timeSinceStartedBreeding += inSeconds;
		if (timeSinceStartedBreeding >= breedTime)
		{
			FinishBreeding();
		}
	}

	void Update()
	{
		if (initted && state == DanceFloorStateEnum.Breeding)
		{
			AddBreedingTime(Time.deltaTime);
		}
	}

	private void FinishBreeding()
	{
		timeSinceStartedBreeding = breedTime;
		zone.numFetusesInWorld--;
		EggSpawnProps props = new EggSpawnProps();
		props.guid = eggReservedGuid;
		props.tilePos = new Vector2(transform.position.x, -transform.position.y);
		props.breedSpeciesID = speciesId;
		props.musicTrackID = musicTrackID;
		Egg egg = MonoSingleton<EggSpawner>.instance.SpawnEgg(props);
		speciesId = "-1";
		eggReservedGuid = -1;
		state = DanceFloorStateEnum.Empty;
		EjectBunnies();
		if (egg != null)
		{
			attachEggToDanceFloor(egg);
			EggDataControl.instance.dataManager.addChild(egg);
		}
		if (zone.selectedFurniture == transform)
		{
			zone.SelectTouchable(null);
		}
		IncrementTutorialQuest("0x5244a49800800001");
		FurnitureDataControl.instance.autoSave(this);
		PlayerData.instance.UpdatePlayerUI();
	}

	private float CalculateBreedTime(BreedSpeciesDef inDef)
	{
		return (inDef != null ? inDef.breedingTime : 0f) * speedFactors[Mathf.Clamp(upgradeSpeedLevel, 0, speedFactors.Length - 1)];
	}

	private void SetState(DanceFloorStateEnum inState)
	{
		state = inState;
		if (initted && parentsToFurnitureGroup)
		{
			FurnitureDataControl.instance.autoSave(this);
		}
	}

	/// <summary>
	/// Keeps the arrival order of the bunnies on the floor in step with the used nodes.
	/// </summary>
	private void UpdateDancers()
	{
		List<FSMBunny> onFloor = new List<FSMBunny>();
		if (interactNodes != null && interactNodesBeingUsed != null)
		{
			for (int i = 0; i < interactNodes.Length && i < interactNodesBeingUsed.Length; i++)
			{
				if (interactNodesBeingUsed[i] && interactNodes[i].currentInteractingBunny != null)
				{
					onFloor.Add(interactNodes[i].currentInteractingBunny);
				}
			}
		}
		_dancers.RemoveAll(b => !onFloor.Contains(b));
		foreach (FSMBunny bunny in onFloor)
		{
			if (!_dancers.Contains(bunny))
			{
				_dancers.Add(bunny);
			}
		}
	}

	private void IncrementTutorialQuest(string inQuestID)
	{
		if (!MonoSingleton<QuestData>.instance.IsQuestComplete(inQuestID))
		{
			MonoSingleton<QuestData>.instance.IncrementSingleQuestWithID(inQuestID, 1, -1);
		}
	}
}
