using UnityEngine;
using System.Collections;

// sequences animations/animated tweens for level up panel
public class Reward_Stars : MonoBehaviour 
{
	//Panel NGUI Tween Scale
	public TweenScale modalScale;
	public TweenPosition labelTween;
	
	//Background GameObject for panel
	public GameObject modalBG;
	
	//GameObjects for Stars in “Rewards”  
	//and GameObject FX
	public GameObject starL;
	public GameObject starC;
	public GameObject starR;
	public GameObject FXC;
	public GameObject FXL;
	public GameObject FXR;
	
	//starts and re-initializes panel settings at enbabling
	void OnEnable()
	{
		modalBG.SetActive(false);
		// The coroutine first waits 0.2s, so the objects hidden below are already off before it
		// shows anything.
		StartCoroutine(StarRewardSeq());
		starL.SetActive(false);
		starC.SetActive(false);
		starR.SetActive(false);
		FXC.SetActive(false);
		FXR.SetActive(false);
		FXL.SetActive(false);
		modalScale.Reset();
	}
	
	//Vector3 scale for window
	private Vector3 scale = new Vector3(0,0,1);
	
	//sequences open for panels with timing between tweens
	public IEnumerator StarRewardSeq()
	{
		yield return new WaitForSeconds(.2f);
		// Zero scale before Play makes the modal grow in from nothing.
		modalScale.transform.localScale = scale;
		modalScale.Play(true);
		modalBG.SetActive(true);
		labelTween.Reset();
		labelTween.Play(true);
		
		//Activates each star and their respective FX with animation timing
		yield return new WaitForSeconds(.2f);
		starC.SetActive(true);
		yield return new WaitForSeconds(.116f);
		FXC.SetActive(true);
		starC.animation.Play("quest_complete@iconhop 2");
		
		yield return new WaitForSeconds(.2f);
		starL.SetActive(true);
		yield return new WaitForSeconds(.116f);
		FXL.SetActive(true);
		starL.animation.Play("quest_complete@iconhop 2");
		
		yield return new WaitForSeconds(.2f);
		starR.SetActive(true);
		yield return new WaitForSeconds(.116f);
		FXR.SetActive(true);
		starR.animation.Play("quest_complete@iconhop 2");
	}
}
