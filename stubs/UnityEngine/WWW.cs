// Stand-in of the Unity engine API: WWW (real HTTP through HttpClient; file:// URLs read at once).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient Http = new HttpClient();

		readonly Task<(byte[] bytes, string error)> _download;
		AssetBundle _bundle;

		public WWW(string url) : this(url, (WWWForm)null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			_download = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Task.FromResult(ReadFile(url.Substring(7))) : Fetch(url, form);
		}

		public string url { get; }
		public bool isDone => _download.IsCompleted;
		public string error => isDone ? _download.Result.error : null;
		public byte[] bytes => isDone ? _download.Result.bytes : null;

		public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');

		public Texture2D texture
		{
			get
			{
				var tex = new Texture2D(2, 2);
				LoadImageIntoTexture(tex);
				return tex;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (bytes != null)
				tex.LoadImage(bytes);
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_bundle == null && bytes != null && error == null)
				{
					try
					{
						_bundle = new AssetBundle(bytes);
					}
					catch (InvalidDataException e)
					{
						Debug.LogError("WWW.assetBundle: " + url + " is not a bundle: " + e.Message);
					}
				}
				return _bundle;
			}
		}

		static (byte[], string) ReadFile(string path)
		{
			try
			{
				return (File.ReadAllBytes(path), null);
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				return (null, "Couldn't open file " + path);
			}
		}

		static async Task<(byte[], string)> Fetch(string url, WWWForm form)
		{
			try
			{
				using (HttpResponseMessage response = form == null ? await Http.GetAsync(url) : await Http.PostAsync(url, form.ToContent()))
				{
					byte[] body = await response.Content.ReadAsByteArrayAsync();
					return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException || e is UriFormatException)
			{
				return (null, e.Message);
			}
		}

		public static string EscapeURL(string s)
		{
			if (s == null)
				return null;
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				char c = (char)b;
				if (c < 128 && (char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == '.'))
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
	}
}
