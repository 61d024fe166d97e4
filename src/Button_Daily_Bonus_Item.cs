/*
 * Holds only inspector references for one daily-bonus entry: its backgrounds, day groups,
 * checkbox, count label, reward icons and icon loader.
 */
using UnityEngine;

public class Button_Daily_Bonus_Item : MonoBehaviour {	
	
	public GameObject bgToday;
	public GameObject bgNotToday;
	public GameObject bgComplete;
	
	public GameObject groupToday;
	public GameObject groupTomorrow;
	
	public GameObject iconCheckbox;
	
	public exSpriteFont labelCount;
	public GameObject iconGems;
	public GameObject iconStars;
	
	public TextureLoader iconLoader;
}
