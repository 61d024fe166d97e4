using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	[Collection("social")]
	public class GiftTests
	{
		readonly SocialWorld _world;

		public GiftTests(SocialWorld world) => _world = world;

		[Fact]
		public void StarGiftToShareGoesToABuddyWhoGetsItAsAPopup()
		{
			// The server has stars for Bob to share; his next login hands them over.
			_world.server.Seed("Bob", null, null, 2);
			Assert.True(_world.Play("Bob", true));
			Assert.True(SocialWorld.TapInPopup("Popup_Star_Gift_To_Share", "buttonFriendList"));
			Assert.Equal(2, PlayerData.instance.starGifts);
			// The gifts are counted once their popup has closed, after the list it opened drew its rows: the list is opened
			// again from the HUD.
			Assert.True(SocialWorld.CloseWhenShown("Popup_Buddy_List"));
			Assert.True(GameStart.Tap("buddyListBtn"));
			Button_BuddyItem alice = SocialWorld.Row("Alice");
			Assert.NotNull(alice);
			// A second press must not send a second gift: the buddy is barred once the first one goes.
			JobGame.Tap(alice.buttonGift);
			JobGame.Tap(alice.buttonGift);
			Assert.Equal(1, PlayerData.instance.starGifts);
			HostRunner.Run(0.5f);

			Assert.True(_world.Play("Alice"));
			int stars = PlayerData.instance.stars;
			GameObject popup = null;
			Assert.True(HostRunner.RunUntil(() => (popup = GameObject.Find("Popup_Gift_From_Friend")) != null, 15f, false));
			Assert.Equal("Bob has sent you  a Star!", popup.GetComponent<Popup_Gift_From_Friend>().dialogText);
			Assert.True(SocialWorld.CloseWhenShown("Popup_Gift_From_Friend"));
			Assert.Equal(stars + 1, PlayerData.instance.stars);
		}
	}
}
