// Stand-in of the ex2D plug-in: exDebugHelper, the on-screen FPS and log display.
using UnityEngine;

public class exDebugHelper : MonoBehaviour
{
	public bool showFps;
	public bool showScreenLog;

	public static void init()
	{
	}
}
