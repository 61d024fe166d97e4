// Stand-in of the Unity engine API: LayerMask.
namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, then the project's named layers (the host may rename them).
		public static readonly string[] layerNames =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "",
			"HUD", "HUDSplash", "HUDHideInViewport", "", "", "", "", "DenVisit",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
		};

		public int value;

		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(layerNames, layerName);
		public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? layerNames[layer] : "";
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
	}
}
