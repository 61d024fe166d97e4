/*
 * Spawns named particle effects from a list set in the inspector and drives their lifetime through
 * a coroutine. Start copies the list into a name-keyed dictionary, so lookups before Start find
 * nothing, and two entries with the same name make Dictionary.Add throw. CreateDroppedEffect
 * instantiates the prefab under this manager and tints it if the entry asks.
 * EmitForTimeThenDestroy then waits, turns emission on, later turns it off, and destroys the
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FXEffectItem
{
	public string name = string.Empty;
	public GameObject particleSystemPrefab;
	public bool colorize = false;
	public Color colorizeColor = new Color( 1f, 1f, 1f, 1f );  //white
	public FXEffectItem() {}
}

[System.Serializable]
public class FXManager : MonoSingleton<FXManager>
{
	
	public List<FXEffectItem> fxList = new List<FXEffectItem>();
	private Dictionary<string, FXEffectItem> fxDict = new Dictionary<string, FXEffectItem>();
	
	public void Start()
	{
		
		foreach(FXEffectItem item in fxList)
		{
			fxDict.Add(item.name, item);
		}
	}
	public FXEffectItem GetFXItemWithName(string inName)
	{
		if(!fxDict.ContainsKey(inName))
		{
			Debug.LogError("FXItem " + inName + " Not found");
			return null;
		}
		return fxDict[inName];
	}
	public void SetEffectColor(string inName, Color inColor)
	{
		FXEffectItem item = GetFXItemWithName(inName);
		if(item == null)
		{
			Debug.LogError("FXItem " + inName + " Not found during SetEffectColor");
			return;
		}
		// This changes the shared entry, so it affects effects created afterwards but not ones
		// already spawned.
		item.colorizeColor = inColor;
	}
	public GameObject CreateDroppedEffect(string inName, float inDelayTime, float inEmitTime, float inDestroyTime, Vector3 inPosition, Quaternion inRotation)
	{
		FXEffectItem item = GetFXItemWithName(inName);
		if(item == null)
		{
			Debug.LogError("FXItem " + inName + " Not found during CreateDroppedEffect");
			return null;
		}
		
		
		GameObject particleSystemObj = (GameObject)Instantiate(item.particleSystemPrefab);
		
		particleSystemObj.SetActiveRecursively(true);
		particleSystemObj.transform.position = inPosition;
		particleSystemObj.transform.rotation = inRotation;
		// Parenting to the manager keeps spawned effects grouped under it; the coroutine that ends
		// their life also runs on this manager.
		particleSystemObj.transform.parent = this.gameObject.transform;
		
		if(item.colorize)
		{
			SetFXColor(particleSystemObj.transform, item.colorizeColor);
		}
		
		StartCoroutine(EmitForTimeThenDestroy(particleSystemObj, inDelayTime, inEmitTime, inDestroyTime));
		
		return particleSystemObj;
	}

	/// <summary>
	/// Recurses through the whole hierarchy so that every nested particle system is switched, not
	/// only the root.
	/// </summary>
	private void SetFXEmissionEnabled(Transform inTrans, bool inEnabled)
	{
		ParticleSystem emitter = inTrans.GetComponent<ParticleSystem>();
		if(emitter != null){
			emitter.enableEmission = inEnabled;
		}

		foreach (Transform child in inTrans)
		{
			SetFXEmissionEnabled(child, inEnabled);
		}
	}
	private void SetFXColor(Transform inTrans, Color inColor)
	{
		ParticleSystem renderer = inTrans.GetComponent<ParticleSystem>();
		if(renderer != null){
			renderer.startColor = inColor;
		}

		foreach (Transform child in inTrans)
		{
			SetFXColor(child, inColor);
		}
	}
	
	/// <summary>
	/// Emission stops at once, and the delayed Destroy lets particles already emitted finish before
	/// the object goes.
	/// </summary>
	public void StopEmitAndDestroyAfterTime(GameObject inObj, float inDestroyTime)
	{
		SetFXEmissionEnabled(inObj.transform, false);
		Destroy(inObj, inDestroyTime);
	}

	public IEnumerator EmitForTimeThenDestroy(GameObject inObj, float inDelayTime, float inEmitTime, float inDestroyTime)
	{
		yield return new WaitForSeconds(inDelayTime);
		
		SetFXEmissionEnabled(inObj.transform, true);

		yield return new WaitForSeconds(inEmitTime);
		// An emit time of zero leaves emission on, and a destroy time of zero below skips Destroy.
		// So inEmitTime 0 and inDestroyTime 0 give an effect that keeps emitting and is never
		// destroyed by this coroutine.
		if (inEmitTime > 0.0f)
		{
			SetFXEmissionEnabled(inObj.transform, false);
		}

		yield return new WaitForSeconds(inDestroyTime);
		if (inDestroyTime > 0.0f)
		{
			Destroy(inObj);
		}
	}
}
