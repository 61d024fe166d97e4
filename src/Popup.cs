/*
 * Manages one HUD popup's life cycle: Show runs Init once, plays show tweens or a move-in, turns
 * on extra objects, follows a world object and on first show activates the hierarchy and registers
 * its touchables. Hide either starts a fade, which LateUpdate drives through UpdateAlpha until it
 * calls InstantHide, or calls InstantHide at once. InstantHide undoes what Show did and reports
 * the close to the HUD, sequential and drilldown managers. ButtonRelease maps command strings to
 * these calls and then passes the command to subscribers, while the close dispatch clears both
 * subscriber tables.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Popup : ButtonResponder
{
		/// <summary>
		/// Guards Init so the position offsets and parent-responder wiring are applied only once,
		/// even though Start and every Show call Init.
		/// </summary>
		private bool inited;
	
		private TouchBlocker modalBackdrop;

		public Transform followTransform;
		public bool followUsingCollider;
		public exSpriteBorder spriteBubble;
		public exSprite spriteArrow;
		public exSpriteFont titleLabel;
		public bool shown;
		public bool offscreen;
		public bool movesIn;
		public string managerOption = string.Empty;
		public bool fadesIn = true;
		public bool hidesVertically = true;
		public bool deactivatesOnClose = true;
		public GameObject[] showObjectsOnShow;
		public string audioShow = string.Empty;
		public string audioHide = string.Empty;
		public Vector2 showPosition;
		public Vector2 hidePosition;
		public List<TweenPosition> showHideTweens = new List<TweenPosition>();
		public bool isActive;
		[HideInInspector]
		public bool isManaged;
		[HideInInspector]
		public bool isSequential;
		[HideInInspector]
		public bool isDrilldown;
		public string previousPopup;
		[HideInInspector]
		public bool hasModalBackdrop;
		
		/// <summary>
		/// Target and current alpha for the fade; UpdateAlpha moves cAlpha toward toAlpha by
		/// alphaSpeed per second, so with 8.0 a full 0-to-1 fade takes about 0.125 s.
		/// </summary>
		private float toAlpha;
		private float cAlpha;
		private float alphaSpeed = 8.0f;
		
		/// <summary>
		/// Per subscriber, one callback per command string; a later subscribe for the same pair
		/// replaces the earlier callback.
		/// </summary>
		private Dictionary<object, Dictionary<string, delegateButtonRelease>> _popupButtonReleaseSubscribers;
		/// <summary>
		/// Set while button-release callbacks run, so dispatchClose does not clear the dictionary
		/// that the foreach is enumerating, which would throw.
		/// </summary>
		private bool isDispatching;
		private Dictionary<object, delegatePopupClose> _popupCloseSubscribers;

		public virtual void Show ()
		{
				Init ();

				isActive = true;
		
				if (followTransform != null && titleLabel != null) {
						titleLabel.text = followTransform.gameObject.name;
				}

				// Repeated Show calls restart the tweens from the start; clearing callWhenFinished
				// drops any InstantHide callback left by a HideWithTween reverse.
				if (showHideTweens.Count > 0) {
						foreach (TweenPosition tp in showHideTweens) {
								tp.callWhenFinished = string.Empty;
								tp.Reset ();
								tp.PlayForward ();
						}
				}

				if (movesIn) {
						iTween.MoveTo (gameObject, iTween.Hash ("x", showPosition.x, "y", showPosition.y, "time", 0.5f));
				}

				foreach (GameObject go in this.showObjectsOnShow) {
						go.SetActiveRecursively (true);
				}

				if (this.audioShow != string.Empty) {
						AudioManager.PlaySound (this.audioShow);
				}

				UpdatePosition ();

				toAlpha = 1.0f;
		
				// Everything below runs only on the first Show after a hide, so a second Show
				// while visible only replays tweens, sound and positioning.
				if (!shown) {
						if (fadesIn) {
								// Only direct children are tinted, and they start at the current
								// cAlpha (0 after a faded hide) so LateUpdate can fade them up to
								// toAlpha.
								foreach (Transform child in transform) {
										exSprite child_sprite = child.GetComponent<exSprite> ();
										if (child_sprite != null) {
												child_sprite.color = new Color (1, 1, 1, cAlpha);
										} else {
												exSpriteBorder child_spriteborder = child.GetComponent<exSpriteBorder> ();
												if (child_spriteborder != null) {
														child_spriteborder.color = new Color (1, 1, 1, cAlpha);
												}
										}
								}
						}
				
						// activate this popup...
						if(this.gameObject != null)
								this.gameObject.SetActiveRecursively (true);

						foreach (Transform child in transform) {
								Button child_button = child.GetComponent<Button> ();
							
								if (child_button != null) {
										child_button.OnPopupShow ();
								}
						}
				
						// Popups that move in register their touchables once in Init and keep
						// them, so only the others register here and unregister in InstantHide.
						if (!movesIn) {
								RegisterButtons ();
						}
				
						shown = true;
				}
		}

		public void UpdateTitle (string inTitle)
		{
				if (titleLabel != null) {
						titleLabel.text = inTitle;
				}
		}
	
		public virtual void UpdateUI ()
		{
	
		}

		public virtual void Hide ()
		{
				// The close dispatch runs even when the popup is not shown; it fires close
				// callbacks only while isActive is still true, which is why isActive is cleared
				// after it.
				dispatchClose ();
		
				if (!shown) { return; }

				isActive = false;

				// With fading, the popup stays shown until UpdateAlpha brings cAlpha to 0 and
				// calls InstantHide.
				if (fadesIn) {
						toAlpha = 0;
				} else {
						InstantHide ();
				}
		}

		public virtual void InstantHide ()
		{
				// When called from a finished fade, isActive is already false, so no close
				// callbacks fire a second time; the tables are simply cleared again.
				dispatchClose ();
		
				if (!shown) { return; }

				// Dropping the tween callbacks keeps a reverse tween started by HideWithTween from
				// calling InstantHide again after this hide.
				if (showHideTweens.Count > 0) {
						foreach (TweenPosition tp in showHideTweens) {
								tp.callWhenFinished = string.Empty;
						}
				}
		
				shown = false;

				// The backdrop is detached before its fade so that deactivating this hierarchy
				// below does not also deactivate it mid-fade.
				if (modalBackdrop != null) {
						modalBackdrop.transform.parent = null;
						modalBackdrop.FadeOut ();
						modalBackdrop = null;
				}

				isActive = false;

				if (this.audioHide != string.Empty && !this.isDrilldown) {
						AudioManager.PlaySound (this.audioHide);
				}

				foreach (GameObject go in this.showObjectsOnShow) {
						go.SetActiveRecursively (false);
				}

				// A popup kept active that moves in slides to hidePosition and is deactivated by
				// DeactivateAfterMove when iTween completes the move.
				if (deactivatesOnClose) {
						gameObject.SetActiveRecursively (false);
				} else {
						if (movesIn) {
								iTween.MoveTo (this.gameObject, iTween.Hash ("x", hidePosition.x, "y", hidePosition.y, "time", 0.5f, "oncomplete", "DeactivateAfterMove"));
						}
				}

				if (fadesIn) {
						cAlpha = 0;
				}

				if (!movesIn) {
						UnregisterButtons ();
				}

				// Subclass cleanup runs before the managers are told, so a popup they show next
				// sees this one already torn down.
				Exit_Popup ();
	
				if (hasModalBackdrop) {
						HUDManager.instance.HideModalBackdrop ();
				}

				if (isManaged) {
						HUDManager.instance.ClearActivePopup (true);
				}
		
				if (isSequential) {
						SequentialPopupManager.instance.NextPopup ();
				}
		
				// A drilldown popup reopens previousPopup on close; its hide sound is suppressed
				// above for this case.
				if (isDrilldown) {
						HUDManager.instance.ShowPopup (previousPopup, true);
				}
		}

		public void DeactivateAfterMove ()
		{
				gameObject.SetActiveRecursively (false);
		}
	
		public virtual void Exit_Popup ()
		{

		}
	
		public virtual void Init_Popup ()
		{

		}
	
		/// <summary>
		/// Walks the whole subtree depth-first so that every nested Button, not just direct
		/// children, sends its releases to this popup.
		/// </summary>
		public void SetParentResponders (Transform inTrans)
		{
				Button child_button = inTrans.GetComponent<Button> ();
			
				if (child_button != null) {
						child_button.parent_Responder = this;
				}

				foreach (Transform child in inTrans) {
						SetParentResponders (child);
				}
		}

		/// <summary>
		/// Recursive like SetParentResponders; registration uses this popup's touch layer, while
		/// unregistration takes no layer.
		/// </summary>
		public void RegisterTouchables (Transform inTrans, bool inRegister = true)
		{
				Touchable child_touchable = inTrans.GetComponent<Touchable> ();
			
				if (child_touchable != null) {
						if (inRegister) {
								child_touchable.TouchRegister (this.usesTouchLayerName);
						} else {
								child_touchable.TouchUnregister ();
						}
				}

				foreach (Transform child in inTrans) {
						RegisterTouchables (child, inRegister);
				}
		}

		public virtual void Start ()
		{
				Init ();
		}

		/// <summary>
		/// Called from both Start and Show, so whichever runs first does the one-time setup.
		/// </summary>
		public virtual void Init ()
		{
				if (!inited) {
						SnapToScreenEdge sse = GetComponent<SnapToScreenEdge> ();
					
						if (sse != null) {
								sse.UpdatePos ();
						}
						
						// init position variables
						showPosition.y -= (768 - MonoSingletonNoCreate<PlatformManager>.instance.resolution.y);
						hidePosition.y -= (768 - MonoSingletonNoCreate<PlatformManager>.instance.resolution.y);

						// Only one axis animates: vertical hiding pins both x values to the
						// current x, horizontal hiding pins both y values to the current y.
						if (hidesVertically) {
								showPosition.x = transform.position.x;
								hidePosition.x = transform.position.x;
						} else {
								showPosition.y = transform.position.y;
								hidePosition.y = transform.position.y;
						}
					
						Init_Popup ();
						SetParentResponders (transform);
			
						if (movesIn) {
								RegisterButtons ();
							
								// Places a move-in popup at its resting spot for its current state
								// before the first Show or Hide tween starts.
								if (!shown) {
										transform.position = new Vector3 (hidePosition.x, hidePosition.y, transform.position.z);
								} else {
										transform.position = new Vector3 (showPosition.x, showPosition.y, transform.position.z);
								}
						}

						inited = true;
				}
		}

		public void RegisterButtons ()
		{
				RegisterTouchables (transform);
		}

		public void UnregisterButtons ()
		{
				RegisterTouchables (transform, false);
		}
	
		/// <summary>
		/// Runs every LateUpdate, so a popup with a followTransform tracks that object each frame
		/// and ignores its own move or tween positions.
		/// </summary>
		public void UpdatePosition ()
		{
				if (followTransform == null) {
						return;
				}
			
				Vector2 o, onscreen;
		
				// With followUsingCollider the anchor is the top of the collider bounds, so the
				// popup sits above the object rather than at its pivot.
				if (!followUsingCollider) {
						o = MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint (followTransform.position);
				} else {
						o = MonoSingletonNoCreate<PlatformManager>.instance.WorldToHUDPoint (new Vector3 (followTransform.position.x, this.followTransform.collider.bounds.max.y, followTransform.position.z));
				}

				onscreen = new Vector2 (o.x, o.y);

				transform.position = new Vector3 (onscreen.x, onscreen.y, transform.position.z);
			
				if (this.spriteArrow != null) {
						spriteArrow.transform.localPosition = new Vector3 (o.x - onscreen.x, this.spriteArrow.transform.localPosition.y, this.spriteArrow.transform.localPosition.z);
				}
		}
		
		/// <summary>
		/// Called from LateUpdate only when fadesIn is set; it writes child colors only on frames
		/// where cAlpha actually changed.
		/// </summary>
		void UpdateAlpha ()
		{ 
				float oldAlpha = cAlpha;
		
				// Example at 60 frames per second: each frame adds 8 × 0.0167 ≈ 0.133, so a
				// fade-in reaches 1 in about eight frames and is clamped there.
				if (cAlpha < toAlpha) { 
						cAlpha += alphaSpeed * Time.deltaTime;
						if (cAlpha > toAlpha) {
								cAlpha = toAlpha;
						}
				} else if (cAlpha > toAlpha || (shown && toAlpha <= 0)) {
						// A hide that came before any fade-in (shown in the same frame) has no alpha
						// to fade down from, and still ends in InstantHide.
						cAlpha -= alphaSpeed * Time.deltaTime;
						if (cAlpha < toAlpha) {
								cAlpha = toAlpha;
						}
						if (cAlpha <= 0) { 
								InstantHide ();
								return;
						} 
				}
		
				if (oldAlpha != cAlpha) {
						foreach (Transform child in transform) {
								exSprite child_sprite = child.GetComponent<exSprite> ();
							
								if (child_sprite != null) {
										child_sprite.color = new Color (1, 1, 1, cAlpha);
								} else {
										exSpriteBorder child_spriteborder = child.GetComponent<exSpriteBorder> ();
							
										if (child_spriteborder != null) {
												child_spriteborder.color = new Color (1, 1, 1, cAlpha);
										}
								}
						}
				}
		}

		public virtual void Update ()
		{

		}

		public void LateUpdate ()
		{
				if (fadesIn) {
						UpdateAlpha ();
				}
		
				UpdatePosition ();
		}
	
		/// <summary>
		/// Handles the popup's own commands first, then forwards every command, including ones it
		/// does not know, to the release subscribers.
		/// </summary>
		public override void ButtonRelease (string inCommand)
		{

				switch (inCommand) {
				case "Show":
						Show ();
						break;
				case "Hide":
						Hide ();
						break;
				case "HideWithTween":
						// Reverses the show tweens and lets the tween call InstantHide when it
						// ends; without tweens the popup closes at once.
						if (showHideTweens.Count > 0) {
								foreach (TweenPosition tp in showHideTweens) {
										tp.eventReceiver = gameObject;
										tp.callWhenFinished = "InstantHide";
										tp.PlayReverse ();
								}
						} else {
								InstantHide ();
						}
						break;
				case "HideInstant":
						InstantHide ();
						break;
				case "Toggle":
						// Toggle skips the fade and hides instantly.
						if (shown) {
								InstantHide ();
						} else {
								Show ();
						}
						break;
				}
			
				// notify !!
				dispatchButtonRelease (inCommand);
		}

		/// <summary>
		/// For the listed popup names, enabling pushes an analytics modal and tracks its URI;
		/// OnDisable pops the modal for these names.
		/// </summary>
		public virtual void OnEnable(){
				switch (name) {
				case "Popup_Quest_Items":
				case "Popup_Bugs":
				case "Popup_Buddy_List":
				case "Popup_Level_Up":
				case "Popup_Star_Gift_To_Share":
				case "Popup_Star_Gift_From_Friend":
				case "Popup_Conflicting_States":
				case "Popup_Gift":
						AnalyticsControl.pushModal ();
						AnalyticsControl.trackModal (getAnalyticURI (name), false);
					break;
				}
		}

		public virtual void OnDisable(){
				switch (name) {
				case "Popup_Quest_Items":
				case "Popup_Bugs":
				case "Popup_Buddy_List":
				case "Popup_Level_Up":
				case "Popup_Star_Gift_To_Share":
				case "Popup_Star_Gift_From_Friend":
				case "Popup_Conflicting_States":
				case "Popup_Description":
				case "Popup_Gift":
						AnalyticsControl.popModal ();
					break;
				}
		}

		/// <summary>
		/// The level-up URI carries the player's current level, so level 7 gives
		/// "/popup#levelUp/7"; unlisted names are logged and tracked as "/unknown".
		/// </summary>
		private string getAnalyticURI (string inName)
		{
				switch (inName) {
				case "Popup_Quest_Items":
						return "/popup#goalLog";
				case "Popup_Bugs":
						return "/popup#bugCollection";
				case "Popup_Buddy_List":
						return "/buddyList";
				case "Popup_Level_Up":
						return "/popup#levelUp/" + PlayerData.instance.level;
				case "Popup_Star_Gift_To_Share":
						return "/popup#giftStarAvailable";
				case "Popup_Star_Gift_From_Friend":
						return "/popup#giftStarReceived";
				case "Popup_Conflicting_States":
						return "/popup#conflictingGameStates";
				case "Popup_Gift":
						return "/popup#giftReceived";
				default:
						Debug.Log ("** No analytic URI for popup inName=" + inName);
						return "/unknown";
				}
		}

		public void subscribeToButtonRelease (object subscriber, String action, delegateButtonRelease callBack)
		{
				if (_popupButtonReleaseSubscribers == null) {
						_popupButtonReleaseSubscribers = new Dictionary<object, Dictionary<string, delegateButtonRelease>> ();
				}
		
				if (!_popupButtonReleaseSubscribers.ContainsKey (subscriber)) {
						_popupButtonReleaseSubscribers [subscriber] = new Dictionary<string, delegateButtonRelease> ();
				}
		
				_popupButtonReleaseSubscribers [subscriber] [action] = callBack;
		}

		/// <summary>
		/// The entry is set to null rather than removed; the dispatch loop skips null callbacks.
		/// </summary>
		public void unSubscribeToButtonRelease (object subscriber, String action, delegateButtonRelease callBack)
		{
				if (_popupButtonReleaseSubscribers != null && _popupButtonReleaseSubscribers.ContainsKey (subscriber) && _popupButtonReleaseSubscribers [subscriber].ContainsKey (action)) {
						_popupButtonReleaseSubscribers [subscriber] [action] = null;
				}
		}

		/// <summary>
		/// Nothing is sent when the popup is inactive, so a Hide command, which clears isActive
		/// first, reaches no subscribers.
		/// </summary>
		private void dispatchButtonRelease (String action)
		{
				if (this.isActive) {
						if (_popupButtonReleaseSubscribers != null) {
								this.isDispatching = true;
								foreach (KeyValuePair<object, Dictionary<string, delegateButtonRelease>> o in _popupButtonReleaseSubscribers) {
										if (o.Value.ContainsKey (action) && o.Value [action] != null) {
												o.Value [action] ();
										}
								}
								this.isDispatching = false;
								// If a callback closed the popup, the close dispatch skipped the
								// table clear while isDispatching was set, so it is repeated here.
								if (!this.shown) {
										this.dispatchClose ();
								}
						}
				}
		}

		/// <summary>
		/// Only the first callback per subscriber is kept; later subscriptions are ignored until
		/// the table is cleared on close.
		/// </summary>
		public void subscribeToPopupClose (object subscriber, delegatePopupClose callBack)
		{
				if (_popupCloseSubscribers == null) {
						_popupCloseSubscribers = new Dictionary<object, delegatePopupClose> ();
				}
		
				if (!_popupCloseSubscribers.ContainsKey (subscriber)) {
						_popupCloseSubscribers [subscriber] = callBack;
				}
		}

		public void unSubscribeToPopupClose (object subscriber, delegatePopupClose callBack)
		{
				if (_popupCloseSubscribers != null && _popupCloseSubscribers.ContainsKey (subscriber)) {
						_popupCloseSubscribers [subscriber] = null;
				}
		}

		private void dispatchClose ()
		{
				if (_popupCloseSubscribers != null) {
						if (isActive) {
								foreach (KeyValuePair<object, delegatePopupClose> o in _popupCloseSubscribers) {
										if (o.Value != null) {
												o.Value ();
										}
								}
						}
			
						// Close subscriptions last for a single close: the table is emptied
						// whether or not callbacks fired.
						_popupCloseSubscribers.Clear ();
				}

				if (!this.isDispatching && this._popupButtonReleaseSubscribers != null) {
						this._popupButtonReleaseSubscribers.Clear ();
				}
		}
}
