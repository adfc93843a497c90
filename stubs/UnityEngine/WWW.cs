// Stand-in for UnityEngine.WWW: a real HTTP GET through System.Net.Http with the default proxy (http_proxy).
// A coroutine that yields it waits until the answer is in.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW {
		static HttpClient client;
		readonly Task task;
		volatile string _error;
		volatile string _text = string.Empty;

		public WWW(string url) {
			if (client == null)
				client = new HttpClient();
			task = Task.Run(() => Get(url));
		}

		async Task Get(string url) {
			try {
				using (HttpResponseMessage response = await client.GetAsync(url)) {
					_text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode)
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		// null unless the request failed or the answer was not 2xx.
		public string error { get { return _error; } }
		public string text { get { return _text; } }

		// Like Unity: escaped as Uri.EscapeDataString would, but a space becomes "+".
		public static string EscapeURL(string s) {
			return WebUtility.UrlEncode(s);
		}

		internal void Wait() {
			task.Wait();
		}
	}
}
