/*
 * Shows the buddy list in a rubber-band scroller alongside the Facebook login, invite and like
 * actions and the star-gift count. RefreshBuddyButtons despawns every pooled buddy button, spawns
 * one per buddy and links each button and buddy to each other, while UpdateUI only refreshes
 * labels, button states and existing buttons. On low quality settings Show makes the backdrop
 * opaque and turns off the underground camera once it is fully covered, and Exit_Popup restores
 * both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BVModels;

public class Popup_Buddy_Items : Popup {
		public GameObject buttonTemplate;
		public GameObject buttonFacebookLike;
		public Rubberband_Scroller scroller;
		public exSpriteFont labelGiftNum;
		public exSpriteFont labelFacebook;
		public Button buttonFacebook;

		public bool debugFBWasLiked = false;

		public override void UpdateUI ()
		{
				// The like button stays visible until the LikedFacebook flag is set, which the
				// FB_Like command does.
				buttonFacebookLike.SetActiveRecursively (!PlayerData.instance.IsPlayerFlagSet (PlayerFlag.LikedFacebook));
		
				SocialProfile socialProfile = MonoSingletonNoCreate<FacebookControl>.instance.profile;
				if (socialProfile != null && UserControl.VerifySocialAccount ("fb", socialProfile.socialId)) {
						labelFacebook.text = "Woohoo";
				} else {
						labelFacebook.text = "Login";
				}

				drawNumGifts ();

				if (MonoSingleton<BuddyControl>.instance.buddyList != null) {
						foreach (BVBuddy user in MonoSingleton<BuddyControl>.instance.buddyList) {
								if (user.buddyButton != null) {
										Button_BuddyItem bb = user.buddyButton;
										bb.userDef = user;
										bb.UpdateUI ();
								}
						}
				}

				// The button is disabled only when an fb account exists, the client is logged in
				// and its id is verified; these branches match the FB_Login cases.
				if (UserControl.GetSocialAccountByType ("fb") == null) {
						buttonFacebook.Enable ();
				} else if (FB.IsLoggedIn && !UserControl.VerifySocialAccount ("fb", FB.UserId)) {
						buttonFacebook.Enable ();
				} else if (!FB.IsLoggedIn) {
						buttonFacebook.Enable ();
				} else {
						buttonFacebook.Disable ();
				}
		}

		private void drawNumGifts ()
		{
				if (PlayerData.instance.starGifts > 0) {
						// The format adds group separators, so 12345 shows as "12,345" in a
						// culture that uses commas; zero or fewer shows "0".
						labelGiftNum.text = string.Format ("{0:#,###0}", PlayerData.instance.starGifts);
				} else {
						labelGiftNum.text = "0";
				}
		}

		public override void Show ()
		{
				base.Show ();

				// On the lowest quality levels the backdrop can reach full opacity so the camera
				// behind it can be switched off.
				if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= 0) {
						HUDManager.instance.modalPopupBG.maxAlpha = 1;
						this.StartCoroutine (DisableCamera ());
				}

				// The gift count is left blank until the game has fully loaded.
				if (!SceneControl.gameFullyLoaded) {
						labelGiftNum.text = string.Empty;
				} else {
						drawNumGifts ();
				}

				RefreshBuddyButtons ();		
				UpdateUI ();
		}

		private IEnumerator DisableCamera ()
		{
				// Waits a frame at a time until the backdrop alpha is exactly 1, then disables the
				// camera; Exit_Popup stops this coroutine if the popup closes first.
				while (HUDManager.instance.modalPopupBG.sprite.color.a != 1) {
						yield return null;
				}
				MonoSingletonNoCreate<Camera_Underground>.instance.camera.enabled = false;

				yield break;
		}

		public override void Exit_Popup ()
		{
				// Restores the backdrop limit and re-enables the camera under the same quality
				// condition that changed them in Show.
				if (MonoSingletonNoCreate<PlatformManager>.instance.qualityLevel <= 0) {
						this.StopAllCoroutines ();
						HUDManager.instance.modalPopupBG.maxAlpha = .4f;
						MonoSingletonNoCreate<Camera_Underground>.instance.camera.enabled = true;
				}
		}

		public void RefreshBuddyButtons ()
		{
				// Children are copied to a list first so the despawn loop walks a fixed set
				// instead of the live hierarchy it is changing.
				List<Transform> toClear = new List<Transform> ();

				foreach (Transform tt in scroller.buttonsGroup) {
						toClear.Add (tt);
				}
			
				foreach (Transform t in toClear) {
						Button_BuddyItem bb = t.GetComponent<Button_BuddyItem> ();
								
						if (bb != null) {
								bb.TouchUnregisterAndDespawn ("Button_BuddyItem");
						}
				}
		
				scroller.ResetScrolling ();

				if (MonoSingleton<BuddyControl>.instance.buddyList != null) {
						foreach (BVBuddy user in MonoSingleton<BuddyControl>.instance.buddyList) {
								// Skips the buddy entry with that account type and id, so it gets
								// no button.
								if (user.socialAccountType == "d" && user.socialId == "ttsupport") {
										continue;
								}

								GameObject bb = PoolManager.Pools ["Button_BuddyItem"].Spawn (this.buttonTemplate.transform).gameObject;
								// The name begins with the buddy's sort string, which keeps each
								// button tied to that buddy's sort key.
								bb.name = user.sortStr + user.alias;
								bb.transform.parent = scroller.buttonsGroup;
								Button_BuddyItem script = bb.GetComponent<Button_BuddyItem> ();
								script.userDef = user;
								script.scroller = scroller;
								// The buddy keeps a reference to its button so UpdateUI can
								// refresh buttons without respawning them.
								user.buddyButton = script;
								bb.SetActiveRecursively (true);
								script.UpdateUI ();

						}
				}

				scroller.RearrangeButtons ();

				UpdateUI ();
		}

		public override void ButtonRelease (string inAction)
		{
				switch (inAction) {
				case "FB_Login":
						// Without a linked fb account the account is linked; a logged-in but
						// unverified id leads to the log-out notice; when logged out the buddy
						// list is requested; otherwise nothing happens.
						if (UserControl.GetSocialAccountByType ("fb") == null) {
								Debug.LogError ("**** 1");

								SocialControl.LinkAccount ("fb", null, null);
						} else if (FB.IsLoggedIn && !UserControl.VerifySocialAccount ("fb", FB.UserId)) {
								Debug.LogError ("**** 2");

								Popup_Notice_LogOut popup = (Popup_Notice_LogOut)HUDManager.instance.GetPopupPrefabWithName ("MM_Notice_LogOut");
								popup.socialAccountType = "fb";
								HUDManager.instance.ShowPopup ("MM_Notice_LogOut", false, false);
						} else if (!FB.IsLoggedIn) {
								Debug.LogError ("**** 3");

								MonoSingletonNoCreate<FacebookControl>.instance.RequestBuddyList (false);
						} else {
								Debug.LogError ("**** 4");
						}
						break;
				case "FB_Invite":
						Debug.LogError ("*** FB INVITES");
						MonoSingletonNoCreate<FacebookControl>.instance.SendInvites ();
						break;
				case "FB_Like":
						// The flag is set before leaving the game so the like button is hidden on
						// the next UpdateUI.
						PlayerData.instance.SetPlayerFlag (PlayerFlag.LikedFacebook);
						Application.OpenURL ("https://facebook.example/GameFanPage");

						// The star reward amount comes from the gift definition with this ID and
						// is delivered through a queued reward popup.
						GiftDef gDef = QuestData.instance.GetGiftDefWithID ("0x51b63b6300b90000");
						int goldets = gDef.giveStars;

						SequentialPopupItem newSeqItem = new SequentialPopupItem ();
						newSeqItem.seqType = SequentialPopupType.StarRewardFromFacebookAction;
						newSeqItem.value = goldets;
						newSeqItem.titleText = "Here's Your Reward";
						newSeqItem.dialogText = "Thanks for helping us\nspread the word";
						SequentialPopupManager.instance.QueuePopupItem (newSeqItem, false);
						this.UpdateUI ();
			
						break;

				case "Visit_Random":
						SceneControl.VisitBuddy (new BVModels.SocialAccount ("d", "randomburrow", "randomburrow"));
						break;
				}
		
				base.ButtonRelease (inAction);
		}
}
