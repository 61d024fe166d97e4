/*
 * A touchable button that tracks pressed, disabled and toggle state, redraws its skin from that
 * state, and forwards named press and release actions to a responder. Touches arrive through
 * TouchPress and TouchRelease, which change state, call UpdateDisplay and then PressAction or
 * ReleaseAction. A release action may also ask the parent popup to hide itself. Toggle buttons
 * behave as a group through toggleButtons: pressing one depresses the listed others.
 */
using UnityEngine;

public class Button: ButtonResponder
{
	
	public bool toggleActivateOnShow = true;
	
	// Start / stop listening for touches when the object is enabled and disabled
	public bool registerAtStart = false;
	
	// Messages to send back to the responder when the button is pressed or released
	public string pressAction = "";
	public string releaseAction = "";
	/// <summary>
	/// When not empty, this sound plays on press in place of the skin's pressSound.
	/// </summary>
	public string audioTouchRelease = string.Empty;
	
	public bool pressed = false;

	// Is this a toggle button 
	public bool isToggle = false;
	public Button[] toggleButtons;
	
	// Should this button close its parent popup after the press?
	public bool closesParent = true;
	public bool closesParentAfterTween = false;
	
	// Non-hierarchical targeting
	public UnityEngine.Camera hud_Camera;
	public Popup parent_Responder;   // set to the popup owner or set up via inspector to avoid slow old .Find call
	public ButtonResponder targetResponder;
	
	// Useful components
	public exSpriteBorder spriteBorder;
	public exSprite sprite;
	public exSpriteFont label;
	public exSprite icon;
	public exSprite iconDisabled;
	
	//Button Skin
	public ButtonSkin buttonSkin;
	
	//Notification Badge
	public NotificationBadge notificationBadge;

	/// <summary>
	/// Captured once in UpdateDisplay and used as the rest position from which pressedOffset is
	/// applied.
	/// </summary>
	private Vector3 initialIconPosition;
	private bool initialIconPositionWasSet = false;
	
	//Disable
	public 	bool disabled = false;
	
	public virtual void UpdateUI(){}
	
	public virtual void OnEnable()
	{
		StartWhenSceneInitFinished( TTScene.Core );
	}
	
	public override void DelayedStart()
	{
		if ( registerAtStart )
			TouchRegister( usesTouchLayerName );	
	}

	// OnDisable can be called in underclock scenarios. Only do stuff in non null instances, or it can explode.
	public virtual void OnDisable(){
		if ( MonoSingletonNoCreate<InputManager>.NullOrNotInitted() )
			return;
		
		if ( registerAtStart )
			TouchUnregister();
	}
	
	public void OnPopupShow()
	{
		// Re-fires both actions so the responder receives the pressed toggle's choice again each
		// time the popup is shown.
		if(toggleActivateOnShow && isToggle && pressed)
		{
			PressAction();
			ReleaseAction();	
		}
		
		UpdateDisplay();
	}
	
	public void UpdateDisplay()
	{
		// Taken only on the first call that has both a skin and an icon, so offsets never stack.
		// With a rest position of (0,0,0) and a pressedOffset of (0,-2,0), the pressed icon sits
		// at (0,-2,0) however often this runs.
		if(buttonSkin != null && icon != null && !initialIconPositionWasSet) 
		{
			initialIconPosition = new Vector3(icon.transform.localPosition.x, icon.transform.localPosition.y, icon.transform.localPosition.z);
			initialIconPositionWasSet = true;
		}
		
		// The skin is applied only when all three state textures are set. Otherwise only the badge
		// is updated.
		if(buttonSkin != null && buttonSkin.disabledTex != null && buttonSkin.normalTex != null && buttonSkin.pressedTex != null)
		{
			if(disabled)
			{
				if(buttonSkin.iconAtlas == null)
				{
					if(renderer != null && renderer.material != null)
						renderer.material.SetTexture("_MainTex", buttonSkin.disabledTex);
				}
				else
				{
					// In atlas mode the texture is used only for its name, which must match an
					// atlas entry. A miss logs an error and leaves the sprite as it was.
					int index = buttonSkin.iconAtlas.GetIndexByName(buttonSkin.disabledTex.name);
					if(index == -1)
						Debug.LogError("Can't find icon in buttonskin atlas " + buttonSkin.name);
					else
					{
						if(sprite != null)
							sprite.SetSprite(buttonSkin.iconAtlas, index);
					}
					
				}
				
				if(label != null)
				{
					label.topColor = buttonSkin.disabledLabelColor;
					label.botColor = buttonSkin.disabledLabelColor;
				}
				
				if(iconDisabled != null)
				{
					// Active flags change only while the button itself is active, so calls on a
					// hidden button don't switch its children on.
					if(gameObject.active && !iconDisabled.active) iconDisabled.active = true;
					iconDisabled.transform.localPosition = initialIconPosition;
				}
				
				if(icon != null && gameObject.active && icon.active) icon.active = false;
				
			}
			else
			{
				if(iconDisabled != null && gameObject.active && iconDisabled.active) iconDisabled.active = false;
				if(icon != null && gameObject.active && !icon.active) icon.active = true;
				
				if(pressed)
				{
					if(buttonSkin.iconAtlas == null)
					{
						if(renderer != null && renderer.material != null)
							renderer.material.SetTexture("_MainTex", buttonSkin.pressedTex);
					}
					else
					{
						int index = buttonSkin.iconAtlas.GetIndexByName(buttonSkin.pressedTex.name);
						if(index == -1)
							Debug.LogError("Can't find icon in buttonskin atlas " + buttonSkin.name);
						else
						{
							if(sprite != null)
								sprite.SetSprite(buttonSkin.iconAtlas, index);
						}
					}
					
					if(label != null)
					{
						label.topColor = buttonSkin.pressedLabelColor;
						label.botColor = buttonSkin.pressedLabelColor;
					}
					
					if(icon != null)
					{
						icon.transform.localPosition = initialIconPosition + buttonSkin.pressedOffset;
					}
					
				}
				else
				{
					if(buttonSkin.iconAtlas == null)
					{
						if(renderer != null && renderer.material != null)
							renderer.material.SetTexture("_MainTex", buttonSkin.normalTex);
					}
					else
					{
						int index = buttonSkin.iconAtlas.GetIndexByName(buttonSkin.normalTex.name);
						if(index == -1)
							Debug.LogError("Can't find icon in buttonskin atlas " + buttonSkin.name);
						else
						{
							if(sprite != null)
								sprite.SetSprite(buttonSkin.iconAtlas, index);
						}
					}
					
					
					if(label != null)
					{
						label.topColor = buttonSkin.normalLabelColor;
						label.botColor = buttonSkin.normalLabelColor;
					}
					
					if(icon != null)
					{
						icon.transform.localPosition = initialIconPosition;
					}
				}
				
			}
			
		}
		
		UpdateNotificationBadge();
	}
	
	public virtual void Disable(bool forceUpdate = false)
	{
		// Without forceUpdate a repeat call does nothing. Start passes true so the first display
		// always matches the inspector value.
		if(disabled && !forceUpdate) return;
		
		disabled = true;
		UpdateDisplay();
	}
	
	public virtual void Enable(bool forceUpdate = false)
	{
		if(!disabled && !forceUpdate) return;
		
		disabled = false;
		
		
		UpdateDisplay();
	}
	
	public override bool TouchPress()
	{
		if(disabled) return false;
		
		// Rejects a second press on a held plain button. It also rejects a press on a pressed
		// toggle that belongs to a group, so a selected group member can't be deselected by
		// tapping it again.
		if( (!isToggle && pressed) || (isToggle && pressed && toggleButtons.Length > 0) ) return false;
		
		
		if(isToggle)
		{
			foreach(Button button in toggleButtons)
				button.DepressToggle();
			
			// A toggle fires its release action here, before flipping, because TouchRelease
			// ignores toggles.
			ReleaseAction();
			pressed = !pressed;
		}
		else
		{
			pressed = true;
		}
		
		UpdateDisplay();
		
		bool playedSound = false;
		
		if ( audioTouchRelease != string.Empty )
		{
			AudioManager.PlaySound( audioTouchRelease );
			playedSound = true;
		}
		
		if ( !playedSound && buttonSkin != null && buttonSkin.pressSound != string.Empty )
			AudioManager.PlaySound( buttonSkin.pressSound );
		
		PressAction();
		return true;
	}
	
	public void PressAction()
	{
		if ( pressAction != string.Empty )
		{
			// targetResponder wins over parent_Responder. With neither set, the action is dropped.
			ButtonResponder responder = targetResponder;
			if ( responder == null )
				responder = parent_Responder;
			if ( responder == null )
				return;
			
			responder.ButtonPress( pressAction );
		}
	}
	
	public void setVisible( bool visible )
	{
		gameObject.active = visible;
	}
	
	public bool isVisible()
	{
		return gameObject.active;
	}
	
	public virtual void ReleaseAction()
	{
		if ( releaseAction != string.Empty )
		{
			ButtonResponder responder = targetResponder;
			if ( responder == null )
				responder = parent_Responder;
			if (responder == null)
				return;
			responder.ButtonRelease( releaseAction );
			
			// Runs only after a release action was delivered. The tweened hide takes precedence
			// over the instant one.
			if( closesParentAfterTween && parent_Responder != null )
				parent_Responder.ButtonRelease( "HideWithTween" );
			else
	 			if ( closesParent && parent_Responder != null )
					parent_Responder.ButtonRelease( "HideInstant" );	
			
		}		
	}
	
	public void PressToggle()
	{
		pressed = true;
		UpdateDisplay();
	}
	
	public void DepressToggle()
	{
		pressed = false;
		UpdateDisplay();
	}

	public override bool TouchRelease()
	{	
		// Toggles return false because their release action already ran in TouchPress.
		if(disabled || isToggle ) return false;
		
		pressed = false;
		UpdateDisplay();
		// pressed is cleared before ReleaseAction, so a responder that reads it sees the released
		// state.
		ReleaseAction();
		return true;
	}
	
	public void Awake()
	{
		// Iterating a Transform visits direct children only, so the label becomes the first child
		// with an exSpriteFont. If none is found, the inspector value stays.
		foreach ( Transform child in transform )
		{
			exSpriteFont findLabel = child.GetComponent<exSpriteFont>();
			if ( findLabel != null )
			{
				label = findLabel;
				break;
			}
		}
		
		// These two overwrite the inspector values and become null when the component is absent.
		spriteBorder = gameObject.GetComponent<exSpriteBorder>();
		sprite = gameObject.GetComponent<exSprite>();
		
		UpdateNotificationBadge();
	}
	
	public virtual void Start()
	{
		if(disabled) Disable(true);
		else Enable(true);
	}
	
	public virtual void ReleaseMemory()
	{
	}
	
	
	#region Notification Badge
	
	public void SetBadgeText(string text)
	{
		if(notificationBadge == null) return;
		
		notificationBadge.setText(text);
		UpdateNotificationBadge();
	}
	
	/// <summary>
	/// Shows the badge only while the button is enabled and its text is not "0". For example, text
	/// "3" on an enabled button with a hidden badge activates it, and disabling the button later
	/// hides it. Text "0" hides the badge whatever the state.
	/// </summary>
	private void UpdateNotificationBadge()
	{
		if(notificationBadge != null)
		{
			if(notificationBadge.label.text == "0" && notificationBadge.gameObject.active)
			{
				notificationBadge.gameObject.SetActiveRecursively(false);
			}
			else if(disabled && notificationBadge.gameObject.active || (!disabled && !notificationBadge.gameObject.active && notificationBadge.label.text != "0") )
			{
				notificationBadge.gameObject.SetActiveRecursively(!disabled);
			}
			
		}
	}
	
	#endregion	
}
