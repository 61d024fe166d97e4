using UnityEngine;
using System.Collections;

// handles the sequencing of the star burst and counter animation in the level up panel
public class LevelUp_Stars : MonoBehaviour 
{
	//Delay between sequential stars animations
	public float delay = 0;
	
	//Star GameObjects
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;
	public GameObject star4;
	public GameObject star5;
	
	//Star Scale Objects
	public GameObject starScale1;
	public GameObject starScale2;
	public GameObject starScale3;
	
	//Hop Object
	public GameObject iconHop;
	
	//Before sequencing, sets pre-animation star GameObjects to false in Inspector
	public void Start()
	{
		star1.SetActive(false);
		star2.SetActive(false);
		star3.SetActive(false);
		star4.SetActive(false);
		star5.SetActive(false);
		starScale1.SetActive(false);
		starScale2.SetActive(false);
		starScale3.SetActive(false);
		
		// Runs from Start, which happens once per component, so showing the panel again does not
		// replay the stars.
		StartCoroutine(starseq());
	}
	
	//Star burst sequence
	public IEnumerator starseq()
	{
		star1.SetActive(true);
		starScale1.SetActive(true);
		star1.animation.Play();
		starScale1.animation.Play();
		// The sound and a scale pop play only with stars one, three and five.
		AudioManager.PlaySound("Star Counter2");
		iconHop.animation.Play("iconHop");
		
		// Stars are spaced by delay; with a delay of 0.1, the fifth star starts 0.4 seconds after
		// the first.
		yield return new WaitForSeconds(delay);
		star2.SetActive(true);
		star2.animation.Play();
		
		yield return new WaitForSeconds(delay);
		star3.SetActive(true);
		star3.animation.Play();
		starScale2.SetActive(true);
		starScale2.animation.Play();
		AudioManager.PlaySound("Star Counter2");
		
		yield return new WaitForSeconds(delay);
		star4.SetActive(true);
		star4.animation.Play();
		
		yield return new WaitForSeconds(delay);
		iconHop.animation.Play("iconHop");
		star5.SetActive(true);
		starScale3.SetActive(true);
		star5.animation.Play();
		starScale3.animation.Play();
		AudioManager.PlaySound("Star Counter2");
		
		yield return new WaitForSeconds(delay);
	}
}
