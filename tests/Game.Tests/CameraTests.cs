using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>Pinching the den: fingers spread zoom the camera in down to its near limit, pinched together out to its far limit.</summary>
	[Collection("den")]
	public class CameraTests
	{
		public CameraTests(DenGame den) => den.AssertLoaded();

		// Two fingers put down either side of the screen's middle, `apart` px from it, each moved `step` px outward a frame.
		static void Pinch(float apart, float step, int frames)
		{
			Vector2 middle = new Vector2(512f, 384f);
			EngineHost.TouchDown(middle - new Vector2(apart, 0f), 0);
			EngineHost.TouchDown(middle + new Vector2(apart, 0f), 1);
			HostRunner.Frame(false);
			for (int i = 0; i < frames; i++)
			{
				apart += step;
				EngineHost.TouchMove(middle - new Vector2(apart, 0f), 0);
				EngineHost.TouchMove(middle + new Vector2(apart, 0f), 1);
				HostRunner.Frame(false);
			}
			EngineHost.TouchUp(middle - new Vector2(apart, 0f), 0);
			EngineHost.TouchUp(middle + new Vector2(apart, 0f), 1);
			HostRunner.Run(0.3f, false);
		}

		// How far apart on the screen two den points a tile apart are drawn.
		static float TileOnScreen(Vector3 at) => Vector2.Distance(GameStart.WorldScreen(at), GameStart.WorldScreen(at + Vector3.right));

		[Fact]
		public void PinchZoomsTheDenWithinTheCameraLimits()
		{
			Camera_Underground cam = Camera_Underground.instance;
			// Deep in the rock, where no bunny or piece of furniture takes the fingers.
			Vector3 rock = new Vector3(8f, -12f, 0f);
			DenGame.Look(rock, true);
			Assert.Equal(cam.zoomFarLimit, cam.zoomDistance);
			float far = TileOnScreen(rock);

			Pinch(100f, 5f, 16);
			Assert.InRange(cam.zoomDistance, cam.zoomNearLimit + 0.01f, cam.zoomFarLimit - 0.01f);
			Assert.Equal(-cam.zoomDistance, cam.parentTransform.position.z, 3);
			Assert.True(TileOnScreen(rock) > far);

			Pinch(50f, 10f, 30);
			Assert.Equal(cam.zoomNearLimit, cam.zoomDistance);
			Pinch(400f, -10f, 30);
			Assert.Equal(cam.zoomFarLimit, cam.zoomDistance);
			Assert.Equal(far, TileOnScreen(rock), 0);
		}
	}
}
