// Stand-in of the unity-webview plug-in: WebViewObject keeps its URL, margins and visibility; no page is shown.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string url;
	public int marginLeft, marginTop, marginRight, marginBottom;
	public bool visibility;
	Action<string> _callback;

	public void Init(Action<string> callback)
	{
		_callback = callback;
	}

	public void LoadURL(string url)
	{
		this.url = url;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		marginLeft = left;
		marginTop = top;
		marginRight = right;
		marginBottom = bottom;
	}

	public void SetVisibility(bool visibility)
	{
		this.visibility = visibility;
	}

	public void EvaluateJS(string js)
	{
	}
}
