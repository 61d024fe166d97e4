// Stand-in of the Unity engine API: TouchScreenKeyboard (the host types into the open one).
namespace UnityEngine
{
	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard _open;

		public string text { get; set; }
		public bool done { get; private set; }

		public bool active
		{
			get => _open == this;
			set
			{
				if (value) _open = this;
				else if (_open == this) _open = null;
			}
		}

		public static bool visible => _open != null;

		public static TouchScreenKeyboard Open(string text) => _open = new TouchScreenKeyboard { text = text ?? "" };

		internal static bool Type(string text)
		{
			TouchScreenKeyboard k = _open;
			if (k == null)
				return false;
			if (text != null)
			{
				k.text = text;
				k.done = true;
			}
			_open = null;
			return true;
		}
	}
}
