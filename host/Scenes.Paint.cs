// Stands in for the scene file 3_Core's decorate bars: the wallpaper, floor and pipe bars that the decorate bar
// (Popup_ModeBar_Paint) opens, all three options of the shared inventory bar; and the settings' sliders.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void WirePaint(Dictionary<string, Popup> popups)
		{
			var bar = (Popup_ModeBar_Inventory)popups["Popup_ModeBar_Inventory"];
			HUDManager hud = bar.transform.parent.GetComponent<HUDManager>();
			foreach ((string popup, string option, DecorationType type, InteractMode mode) in new[]
			{
				("ModeBar_Wallpaper", "Wallpaper", DecorationType.Wallpaper, InteractMode.Wallpaper),
				("ModeBar_Floors", "Floors", DecorationType.Floor, InteractMode.Floor),
				("ModeBar_Pipes", "Pipes", DecorationType.Pipe, InteractMode.Pipe),
			})
			{
				hud.popupList.Add(new HUDPopupItem { name = popup, popupPrefab = bar, option = option, hidesUI = true, useModalBackdrop = true });
				// Opened from the decorate bar, which they drill back down to when they close.
				bar.options = bar.options.Append(new Popup_ModeBar_Option
				{
					name = option, title = option, inventoryType = InventoryType.Decoration, decorationType = type,
					emptyStoreCategory = "Remodeling", isDrilldown = true, interactMode = mode,
				}).ToArray();
			}
			bar.previousPopup = "ModeBar_Paint";

			// The decorate bar's own button fields are its buttons that open the bars.
			var paint = (Popup_ModeBar_Paint)popups["Popup_ModeBar_Paint"];
			// Closes at once, so that its exit (interact mode back to normal) comes before the bar it opens.
			paint.fadesIn = false;
			paint.furnitureButton = PaintButton(paint, paint.furnitureButton, "Furniture");
			paint.wallButton = PaintButton(paint, paint.wallButton, "Wallpaper");
			paint.floorButton = PaintButton(paint, paint.floorButton, "Floors");
			paint.pipeButton = PaintButton(paint, paint.pipeButton, "Pipes");

			// The settings' volume sliders (200 long), one above the other in the popup's middle.
			var settings = (Popup_Settings)popups["Popup_Settings"];
			float y = 120f;
			foreach (Slider_Volume slider in new[] { settings.musicSlider, settings.soundFXSlider })
			{
				Slider(slider, slider.sliderArrow, 200f);
				slider.transform.localPosition = new Vector3(-100f, y -= 80f, -1f);
			}
			settings.soundFXSlider.controlSoundFX = true;
		}

		// A slider: a track sprite twice its length (the sliders measure half their sprite's width), a collider over that
		// length from the slider's origin that takes touches and drags along it, and an arrow, a button with no collider of
		// its own, that the track moves and presses.
		static void Slider(Touchable slider, Transform arrow, float length)
		{
			Add<exSprite>(slider.gameObject).width = 2f * length;
			var track = slider.GetComponent<BoxCollider>();
			track.size = new Vector3(length, 40f, 1f);
			track.center = new Vector3(length / 2f, 0f, 0f);
			slider.draggable = true;
			Object.DestroyImmediate(Add<Button>(arrow.gameObject).GetComponent<BoxCollider>());
		}

		static Button PaintButton(Popup_ModeBar_Paint paint, Button linked, string bar)
		{
			Object.DestroyImmediate(linked.gameObject);
			return paint.transform.Find("buttonShow_ModeBar_" + bar).GetComponent<Button>();
		}
	}
}
