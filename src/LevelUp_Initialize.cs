using UnityEngine;
using System.Collections;

// handles initializing the first part of the level up sequence
public class LevelUp_Initialize : MonoBehaviour {
	
	//NGUI GameObjects
	public GameObject windowScale;
	public GameObject ribbonAnim;
	public GameObject levelTitle;
	public GameObject levelNumber;
	public GameObject starTab;
	public GameObject tab;
	
	//NGUI scale tweens
	public TweenScale levelTitleScale;
	public TweenScale levelNumberScale;
	public TweenScale windowScaleTween;
	
	//Vector3 for window position
	private Vector3 pos = new Vector3(0,-267.6f,-5);
	//Window Scale Tween for when level up title shows on screen
	private Vector3 scale = new Vector3(0,0,1);
	
	//Animation GameObjects
	public GameObject slateAnim;
	public GameObject starSlateAnim;
	public GameObject slateFadeObject;
	
	
	public void OnEnable()
	{
		//Sequence initialization for level up animation and tween
		ribbonAnim.SetActive(false);
		windowScale.SetActive(false);
		levelTitle.SetActive(false);
		levelNumber.SetActive(false);
		slateFadeObject.SetActive(false);
		// Everything is hidden first so the sequence replays from the start each time the panel is
		// enabled.
		StartCoroutine(startseq());
	}
	
	//Sequence initialization for level up animation and tween
	public IEnumerator startseq()
	{
		ribbonAnim.SetActive(true);
		
		yield return new WaitForSeconds(.2f);
		levelTitle.SetActive(true);
		levelTitleScale.Reset();
		levelTitleScale.Play(true);
		
		yield return new WaitForSeconds(.2f);
		levelNumber.SetActive(true);
		levelNumberScale.Reset();
		levelNumberScale.Play(true);

		// The title shows 0.2s after the ribbon, the number at 0.4s, and the window at 1.75s.
		yield return new WaitForSeconds(1.350f);
		
		windowScale.SetActive(true);
		windowScaleTween.Reset();
		// Zero scale is set after Reset so the window grows from nothing instead of appearing at
		// full size.
		windowScale.transform.localScale = scale;
		windowScaleTween.Play(true);
	}
}
