using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The top bar's settings and camera buttons and the debug button, by taps: the settings' pages and volume
	/// sliders, the screenshot saved once, two cheats.</summary>
	public class SettingsTests : IClassFixture<JobGame>
	{
		public SettingsTests(JobGame game) => game.AssertLoaded();

		[Fact]
		public void SettingsOpensTheNewsFeedbackSupportAndAccountPages()
		{
			string log = JobGame.Capture(() =>
			{
				var page = (Popup_HTML)JobGame.Popup("HTML");
				// The news twice: its Close lets it open again.
				for (int i = 0; i < 2; i++)
				{
					Assert.True(JobGame.Tap("settingsBtn"));
					JobGame.Press("Settings", "News");
					Assert.True(JobGame.Shown("HTML"), JobGame.ShownPopups());
					Assert.StartsWith(ConfControl.NewsURL + "?version=", page.GetUrl());
					JobGame.Press(page, "Close");
					Assert.False(page.shown);
				}
				// The feedback and support pages open in the browser.
				Assert.True(JobGame.Tap("settingsBtn"));
				JobGame.Press("Settings", "Feedback");
				JobGame.Press("Settings", "SupportSite");
				JobGame.Press("Settings", "Account");
				Assert.True(JobGame.Shown("Settings_Account_Android"), JobGame.ShownPopups());
				JobGame.Press("Settings_Account_Android", "Hide");
			});
			Assert.Contains("OpenURL: " + ConfControl.FeedbackURL + "?username=" + JobGame.PlayerName, log);
			Assert.Contains("OpenURL: " + ConfControl.SupportURL, log.Split('\n').Select(line => line.Trim()));
			Assert.DoesNotContain("Exception", log);
		}

		[Fact]
		public void TheSlidersSetTheMusicAndSoundVolumesByATouchAndADrag()
		{
			string log = JobGame.Capture(() =>
			{
				Assert.True(JobGame.Tap("settingsBtn"));
				var settings = (Popup_Settings)JobGame.Popup("Settings");
				AudioManager audio = AudioManager.instance;
				JobGame.Tap(settings.musicSlider.gameObject);
				JobGame.Tap(settings.soundFXSlider.gameObject);
				Assert.Equal(0.5f, audio.musicVolumeSetting, 2);
				Assert.Equal(0.5f, audio.soundFXVolumeSetting, 2);
				// Dragged from the middle of the track to a quarter, and past its right end.
				GardenGame.Drag(Track(settings.musicSlider, 0.5f), Track(settings.musicSlider, 0.25f));
				GardenGame.Drag(Track(settings.soundFXSlider, 0.5f), Track(settings.soundFXSlider, 1.5f));
				Assert.Equal(0.25f, audio.musicVolumeSetting, 2);
				Assert.Equal(1f, audio.soundFXVolumeSetting, 2);
				JobGame.Press(settings, "Hide");
			});
			Assert.DoesNotContain("Exception", log);
		}

		// The screen point at this fraction of the slider's track.
		static Vector2 Track(Slider_Volume slider, float at)
		{
			Bounds track = slider.collider.bounds;
			return MonoSingletonNoCreate<HUDCamera>.instance.myCam.WorldToScreenPoint(new Vector3(Mathf.Lerp(track.min.x, track.max.x, at), track.center.y, track.center.z));
		}

		[Fact]
		public void TheScreenshotIsSavedOnce()
		{
			string log = JobGame.Capture(() =>
			{
				Assert.True(JobGame.Tap("screenshotBtn"));
				var shot = (Popup_Screenshot)JobGame.Popup("Screenshot");
				// The server stand-in offers the award for the day's first shared screenshot.
				Assert.True(HostRunner.RunUntil(() => shot.canGetAwardForPostingToFB, 5f), JobGame.ShownPopups());
				JobGame.Press(shot, "SaveToGallery");
				Assert.True(JobGame.Shown("OK_Dialog"));
				JobGame.Press("OK_Dialog", "Close");
				JobGame.Press(shot, "SaveToGallery");
				Assert.False(JobGame.Shown("OK_Dialog"));
				JobGame.Press(shot, "Hide");
			});
			Assert.Single(Regex.Matches(log, "Saving screenshot to gallery"));
			Assert.DoesNotContain("Exception", log);
		}

		[Fact]
		public void TheDebugButtonOpensCheatsThatGiveGemsAndALevel()
		{
			string log = JobGame.Capture(() =>
			{
				Assert.True(JobGame.Tap("objectDebug"));
				Assert.True(JobGame.Shown("Debug"), JobGame.ShownPopups());
				int gems = PlayerData.instance.gems, level = PlayerData.instance.level;
				JobGame.Press("Debug", "Give:Gems");
				JobGame.Press("Debug", "Level:Plus");
				Assert.Equal((gems + 1000, level + 1), (PlayerData.instance.gems, PlayerData.instance.level));
				JobGame.Press("Debug", "Hide");
			});
			Assert.DoesNotContain("Exception", log);
		}
	}
}
