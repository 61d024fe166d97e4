// Stand-in of the Unity engine API: WWWForm (url-encoded, or multipart once binary data is added).
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		readonly List<(string field, byte[] contents, string fileName, string mimeType)> _files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
			=> _files.Add((fieldName, contents, fileName, mimeType));

		/// <summary>
		/// Unity's WWWForm exposes its encoded body as data and headers; this stub has neither and
		/// gives only this HttpContent.
		/// </summary>
		internal HttpContent ToContent()
		{
			if (_files.Count == 0)
				return new FormUrlEncodedContent(_fields);
			var multipart = new MultipartFormDataContent();
			foreach (var f in _fields)
				multipart.Add(new StringContent(f.Value), f.Key);
			foreach (var (field, contents, fileName, mimeType) in _files)
			{
				var part = new ByteArrayContent(contents);
				part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType ?? "application/octet-stream");
				multipart.Add(part, field, fileName ?? field + ".dat");
			}
			return multipart;
		}
	}
}
