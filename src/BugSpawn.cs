/*
 * Spawns bug objects into the zone, either on a timer at random filled tiles or from given props.
 * init must run first: it caches the zone, primes the timer and registers TTUpdate with
 * IntervalControl. TTUpdate then counts down and calls the random spawnBug until maxSpawnedBugs is
 * reached. Each successful spawn parents the bug under zone.bugGroup and adds one to
 * totalSpawnedBugs.
 */
using UnityEngine;
using System.Collections.Generic;

public class BugSpawnProps {
	public int guid;
	public int patternID;
	
	//tilePos
	public Vector2 position;
}

public class BugSpawner : MonoBehaviour
{
	private Zone zone;
	
	//let's implement this to singleton too
	//otherwise there'll be 10,000 references to this thing
	public static BugSpawner instance;
	
	public float spawnEvery = 200f;
	public int maxSpawnedBugs = 10;
	
	private float timerSpawn;
	
	[HideInInspector]
	public int totalSpawnedBugs;
	
	private bool _initted;
	
	//handle pattern random proportions
	private List<ProportionValue<BugPatternDef>> spawnProportion = new List<ProportionValue<BugPatternDef>>();
	
	public void Awake() {
		// Set in Awake, so the last BugSpawner to wake is the one other code reaches through
		// instance.
		instance = this;
	}
	
	public void Start() {}
	
	public void init(System.Action callBack) {
		// Setup runs only once, but callBack is invoked on every call, so a repeated init still
		// completes.
		if (!_initted) {
			_initted = true;
			
			zone = Zone.instance;
			timerSpawn = spawnEvery;
			
			foreach (BugPatternDef def in BugData.instance.patternDefs) {
				// One weighted entry per pattern def, using its frequency as the weight.
				spawnProportion.Add(ProportionValue.Create(def.frequency, def));
			}
			
			IntervalControl.registerTimeCallBack(TTUpdate, 2);
		}
		
		callBack();
	}

	void OnDestroy() {
		IntervalControl.removeTimeCallBack(TTUpdate);
	}
	
	private void TTUpdate(float deltaTime) {
		if (_initted) {
			if (MonoSingleton<TutorialManager>.instance.IsEntireTutorialCompleted()) {
				// Scaled by the day cycle's timeMultiplier, so faster game time spawns bugs
				// sooner; the countdown only starts once the whole tutorial is complete.
				timerSpawn -= (deltaTime * MonoSingleton<DayCycleManager>.instance.timeMultiplier);
				// A failed spawn leaves the timer at or below zero, so the next tick tries a new
				// random tile instead of waiting a full spawnEvery.
				if (timerSpawn <= 0 && totalSpawnedBugs < maxSpawnedBugs) {
					if (spawnBug()) {
						timerSpawn = spawnEvery;				
					}
				}
			}
		}
	}
	
	public bool spawnBug() {
		int xpos = (int)(Random.value * zone.gridSizeX);
		// Rows start at 2; with gridSizeY 20, Random.value times 14 truncates to 0..14, giving
		// rows 2 to 16.
		int ypos = (int)(Random.value * (zone.gridSizeY-6)) + 2;
		
		if (zone.GetDigStateForTile(xpos, ypos) == DigStateEnum.Filled) {
			if (zone.GetTile(xpos, ypos).bugCount == 0) {
				GameObject newBug = (GameObject)Instantiate(BugData.instance.bugPrefab);
				FSMBug fsmBug = newBug.transform.GetComponent<FSMBug>();
				// Tile rows grow downward in world space, hence the negated y.
				newBug.transform.position = new Vector3(xpos, -ypos, 0);
				fsmBug.Init();
				newBug.transform.parent = zone.bugGroup;
				
				totalSpawnedBugs++;
				return true;
			}
		}
		
		return false;
	}
	
	public void spawnBug(BugSpawnProps inProps) {
		GameObject newBug = (GameObject)Instantiate(BugData.instance.bugPrefab);
		FSMBug fsmBug = newBug.transform.GetComponent<FSMBug>();
		fsmBug.patternID = inProps.patternID;
		// Position is used as given, without the y negation of the random path.
		newBug.transform.position = new Vector3(inProps.position.x, inProps.position.y, 0);
		// The guid from the props goes to Init, while the random path calls Init with none.
		fsmBug.Init(inProps.guid);
		
		newBug.transform.parent = zone.bugGroup;
		
		totalSpawnedBugs++;
	}
}
