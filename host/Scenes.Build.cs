// Stands in for the scene files and the editor's inspector: how the host makes objects and fills their fields.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		// The HUD camera looks at x 1000..1000+width, y 0..height of PlatformManager.resolution (HUDCamera.SetRes), which
		// the screen shows scaled; its centre is HudCentre.
		const float HudX = 1000f;

		static Vector3 HudCentre(float z)
		{
			Vector2 size = MonoSingletonNoCreate<PlatformManager>.instance.resolution;
			return new Vector3(HudX + size.x / 2f, size.y / 2f, z);
		}

		// A popup's buttons on a grid of eight columns of 90 x 50 HUD units, inside the HUD's least width and height.
		static Vector3 HudGrid(int slot, bool fromTop) => new Vector3(-315f + (slot % 8) * 90f, (fromTop ? 1f : -1f) * (250f - (slot / 8) * 50f), -1f);

		static GameObject Obj(string name, Transform parent = null, Vector3 localPos = default, int layer = 0)
		{
			var go = new GameObject(name);
			go.layer = layer;
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
				if (layer == 0)
					go.layer = parent.gameObject.layer;
			}
			go.transform.localPosition = localPos;
			return go;
		}

		static T Add<T>(GameObject go) where T : Component => (T)Add(go, typeof(T));

		static Component Add(GameObject go, Type type)
		{
			Component c = go.AddComponent(type);
			Serialized(c, 0);
			if (c is Touchable && !(c is Popup) && !(c is HUDManager) && !(c is Zone) && go.GetComponent<Collider>() == null)
			{
				var box = go.AddComponent<BoxCollider>();
				box.size = go.layer == Layer("HUD") || go.layer == Layer("HUDSplash") ? new Vector3(90f, 40f, 1f) : Vector3.one;
			}
			// ex2D planes carry their mesh; a mesh is drawn by a renderer beside it.
			if (c is exPlane && go.GetComponent<MeshFilter>() == null)
				Add<MeshFilter>(go);
			if (c is MeshFilter && go.GetComponent<Renderer>() == null)
				go.AddComponent<MeshRenderer>();
			return c;
		}

		static T Child<T>(Transform parent, string name, Vector3 localPos = default) where T : Component => Add<T>(Obj(name, parent, localPos));

		static int Layer(string name) => LayerMask.NameToLayer(name);

		// A serialized field of a scene object is never null in Unity: arrays and lists come empty,
		// strings "", [Serializable] classes as new instances.
		static void Serialized(object target, int depth)
		{
			if (depth > 4)
				return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(target) != null || typeof(UnityEngine.Object).IsAssignableFrom(t))
					continue;
				object value = null;
				if (t == typeof(string))
					value = "";
				else if (t.IsArray && t.GetArrayRank() == 1)
					value = Array.CreateInstance(t.GetElementType(), 0);
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
					value = Activator.CreateInstance(t);
				else if (t.IsClass && !t.IsAbstract && !t.IsGenericType && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t)
					&& t.GetConstructor(Type.EmptyTypes) != null)
				{
					value = Activator.CreateInstance(t);
					Serialized(value, depth + 1);
				}
				if (value != null)
					f.SetValue(target, value);
			}
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(UnityEngine.Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic && !f.IsInitOnly && !f.IsNotSerialized)
						yield return f;
		}

		// Reference fields the editor would have linked: each empty one gets a child object named after
		// the field, with the field's component; responders, cameras, singletons and popups are linked
		// by the scene code itself.
		static readonly HashSet<string> Unlinked = new HashSet<string>
		{
			"parent_Responder", "targetResponder", "touchCam", "hud_Camera", "main_Camera",
		};

		static void Link(Component owner, int depth = 1)
		{
			int slot = 0;
			Link(owner, depth, owner.transform, ref slot);
		}

		// The children of a linked child take the next places on the grid of the owner linked first.
		static void Link(Component owner, int depth, Transform grid, ref int slot)
		{
			foreach (FieldInfo f in SerializedFields(owner.GetType()))
			{
				Type t = f.FieldType;
				if (f.GetValue(owner) as UnityEngine.Object != null || Unlinked.Contains(f.Name) || f.Name.StartsWith("follow") || f.Name.StartsWith("selected") || IsRuntimeRef(f.Name) || f.IsDefined(typeof(HideInInspector), true))
					continue;
				if (t == typeof(Material))
				{
					f.SetValue(owner, new Material((Shader)null) { name = f.Name });
					continue;
				}
				if (t != typeof(GameObject) && t != typeof(Transform) && !(typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
					&& !typeof(Camera).IsAssignableFrom(t) && !typeof(Popup).IsAssignableFrom(t) && !typeof(BaseSceneControl).IsAssignableFrom(t)
					&& !typeof(MonoSingletonNoCreateMB).IsAssignableFrom(t) && !IsSingleton(t)))
					continue;
				// Laid out on a grid so that no two touchables of one owner overlap on screen.
				bool hud = owner.gameObject.layer == Layer("HUD") || owner.gameObject.layer == Layer("HUDSplash");
				GameObject child = Obj(f.Name, owner.transform);
				child.transform.position = grid.TransformPoint(hud ? HudGrid(slot, true) : new Vector3(slot * 1.5f, 0f, -0.1f));
				slot++;
				object value = t == typeof(GameObject) ? child : t == typeof(Transform) ? child.transform : (object)Add(child, t);
				f.SetValue(owner, value);
				// A "...Prefab" field holds a template that scripts instantiate, not a scene object.
				if (f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
					EngineHost.RegisterPrefab(owner.name + "." + f.Name, child);
				if (value is Button b)
					Action(b, ActionOf(f));
				if (depth > 1 && value is Component c && t.Assembly == typeof(Popup).Assembly && t != typeof(Button))
					Link(c, depth - 1, grid, ref slot);
			}
		}

		// What a script points at while it runs (currentInteractFurniture, cWaterPatch), never set in the editor.
		static bool IsRuntimeRef(string field) => field.StartsWith("current") || field.Length > 1 && field[0] == 'c' && char.IsUpper(field[1]);

		// The button fields (class.field) that send another action than their name says: the one their popup handles.
		static readonly Dictionary<string, string> FieldActions = new Dictionary<string, string>
		{
			["Popup_Conflicting_States.buttonState1"] = "Select:State1", ["Popup_Conflicting_States.buttonState2"] = "Select:State2",
			["Popup_Furniture_Edit.upgradeSpeedButton"] = "UpgradeSpeedConfirmation", ["Popup_OK_Dialog.buttonOK"] = "Close",
			["Popup_Breed_Start.buttonBreed"] = "BreedStart", ["Popup_PlantPatch_Edit.buttonPickPull"] = "Pick",
			["Popup_Screenshot.saveToDisk"] = "SaveToGallery", ["Popup_Screenshot.postToFacebook"] = "ShareOnFacebook",
			["Popup_Settings.buttonLink"] = "ShowPopup", ["Popup_Store_Categories.closeButton"] = "Hide",
			["Popup_Store_Buy_Item.buttonColorChange"] = "ColorSwitch", ["Popup_Store_Buy_Item.buttonInfo"] = "ToggleDescription",
			["Popup_Buddy_Items.buttonFacebook"] = "FB_Login", ["Popup_Bunny_Card.putAwayButton"] = "ReturnToInventory",
			["Popup_Debug.buttonTime1X"] = "Time:1X", ["Popup_Debug.buttonTime15X"] = "Time:15X", ["Popup_Debug.buttonTime50X"] = "Time:50X",
			["Popup_Debug.buttonTime5000X"] = "Time:5000X", ["Popup_Debug.buttonFreeEnergy"] = "Cheat:FreeEnergy",
		};

		// buttonPlay → Play, closeButton → Close, or the field's entry in FieldActions.
		static string ActionOf(FieldInfo f)
		{
			if (FieldActions.TryGetValue(f.DeclaringType.Name + "." + f.Name, out string action))
				return action;
			string field = f.Name;
			string a = field.StartsWith("button") ? field.Substring(6) : field.EndsWith("Button") ? field.Substring(0, field.Length - 6) : field;
			return a.Length > 0 ? char.ToUpperInvariant(a[0]) + a.Substring(1) : field;
		}

		// A singleton (a MonoSingleton, or a class with a static instance such as Zone) is the scene's one object, never a copy under a field.
		static bool IsSingleton(Type t)
		{
			if (t.GetProperty("instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy) != null
				|| t.GetField("instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy) != null)
				return true;
			for (; t != null; t = t.BaseType)
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(MonoSingleton<>))
					return true;
			return false;
		}

		static Button Action(Button b, string releaseAction, ButtonResponder target = null)
		{
			b.releaseAction = releaseAction;
			b.closesParent = false;
			b.usesTouchLayerName = "HUD";
			if (target != null)
				b.targetResponder = target;
			return b;
		}

		// A button that sends `action` to its popup (or to `target`), named "button<Action>" for `tap`.
		static Button ActionButton(Component owner, string action, ButtonResponder target = null)
		{
			Button b = Array.Find(owner.GetComponentsInChildren<Button>(true), x => x.releaseAction == action);
			if (b == null)
			{
				int n = owner.transform.childCount;
				b = Child<Button>(owner.transform, "button" + action.Replace(":", "_"), HudGrid(n, false));
			}
			return Action(b, action, target);
		}

		static T Prefab<T>(string name, Action<T> setup = null) where T : Component
		{
			T c = Add<T>(Obj(name));
			Link(c, 2);
			setup?.Invoke(c);
			EngineHost.RegisterPrefab(name, c.gameObject);
			return c;
		}
	}
}
