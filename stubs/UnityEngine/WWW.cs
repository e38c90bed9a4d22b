// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm, real HTTP done synchronously in the constructor.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => mFields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}

	public class WWW
	{
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		/// <summary>
		/// Always true as the constructor blocks until the response is read; in Unity the request
		/// runs in the background and finishes later.
		/// </summary>
		public bool isDone => true;
		public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
		byte[] bytes;
		public string error { get; }

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			try
			{
				using var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (form != null) req.Content = new FormUrlEncodedContent(form.mFields);
				using var resp = sClient.Send(req);
				using var s = resp.Content.ReadAsStream();
				var m = new System.IO.MemoryStream();
				s.CopyTo(m);
				bytes = m.ToArray();
				if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; bytes = new byte[0]; }
		}
	}
}
