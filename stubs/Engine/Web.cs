// Engine stand-in (Unity is not here): WWW and WWWForm as the game posts its requests. The POST is real
// HTTP; a coroutine that yields the WWW resumes once the reply is in.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		// Unity's WWW waits as long as the server takes.
		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		readonly Task task;

		public WWW(string url, byte[] postData, Hashtable headers)
		{
			task = Post(url, postData, headers);
		}

		public string error { get; private set; }
		public string text { get; private set; }

		internal bool isDone
		{
			get { return task.IsCompleted; }
		}

		async Task Post(string url, byte[] postData, Hashtable headers)
		{
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url);
			request.Content = new ByteArrayContent(postData);
			foreach (DictionaryEntry header in headers)
			{
				if (!request.Headers.TryAddWithoutValidation(header.Key.ToString(), header.Value.ToString()))
					request.Content.Headers.TryAddWithoutValidation(header.Key.ToString(), header.Value.ToString());
			}
			try
			{
				HttpResponseMessage response = await client.SendAsync(request);
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}

	public class WWWForm
	{
		readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0)
				fields.Append('&');
			fields.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public Hashtable headers
		{
			get
			{
				Hashtable table = new Hashtable();
				table["Content-Type"] = "application/x-www-form-urlencoded";
				return table;
			}
		}

		public byte[] data
		{
			get { return Encoding.UTF8.GetBytes(fields.ToString()); }
		}
	}
}
