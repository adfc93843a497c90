// Stand-in for the SimpleFirebaseUnity plug-in: a small REST client for a Firebase Realtime
// Database tree (<path>.json). Requests run in the background (HttpClient with the default proxy,
// so http_proxy decides where they go); the answer is delivered on the main thread, from a
// coroutine, through the success or failure callback set on the Firebase node.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace SimpleFirebaseUnity
{
	public class DataSnapshot
	{
		// The answer parsed by MiniJSON (Dictionary<string,object>, List<object>, string, long, double, bool or null).
		public object RawValue { get; private set; }

		public DataSnapshot(string json)
		{
			RawValue = MiniJSON.Json.Deserialize(json);
		}
	}

	public class FirebaseError
	{
		// HTTP status, 0 when no answer came.
		public int Status { get; private set; }
		public string Message { get; private set; }

		public FirebaseError(int status, string message)
		{
			Status = status;
			Message = message;
		}
	}

	// Query parameters of a GET (values are JSON, as the REST API expects).
	public class FirebaseParam
	{
		string parameter = string.Empty;
		public string Parameter { get { return parameter; } }

		FirebaseParam Add(string key, string json)
		{
			parameter += (parameter == string.Empty ? "?" : "&") + key + "=" + Uri.EscapeDataString(json);
			return this;
		}

		public FirebaseParam OrderByChild(string child) { return Add("orderBy", MiniJSON.Json.Serialize(child)); }
		public FirebaseParam EqualTo(string value) { return Add("equalTo", MiniJSON.Json.Serialize(value)); }
		public FirebaseParam StartAt(string value) { return Add("startAt", MiniJSON.Json.Serialize(value)); }
		public FirebaseParam EndAt(string value) { return Add("endAt", MiniJSON.Json.Serialize(value)); }
		public FirebaseParam LimitToFirst(int count) { return Add("limitToFirst", count.ToString()); }
		public FirebaseParam LimitToLast(int count) { return Add("limitToLast", count.ToString()); }
	}

	public class Firebase
	{
		static readonly HttpClient client = new HttpClient();

		public Action<Firebase, DataSnapshot> OnGetSuccess, OnSetSuccess, OnUpdateSuccess, OnDeleteSuccess;
		public Action<Firebase, FirebaseError> OnGetFailed, OnSetFailed, OnUpdateFailed, OnDeleteFailed;

		readonly string host;
		readonly string path;

		Firebase(string _host, string _path)
		{
			host = _host;
			path = _path;
		}

		public static Firebase CreateNew(string host)
		{
			return new Firebase(host.TrimEnd('/') + "/", string.Empty);
		}

		public Firebase Child(string childPath)
		{
			return new Firebase(host, path == string.Empty ? childPath : path + "/" + childPath);
		}

		public void GetValue(FirebaseParam query = null)
		{
			Send(HttpMethod.Get, query == null ? string.Empty : query.Parameter, null, OnGetSuccess, OnGetFailed);
		}

		public void SetValue(string json)
		{
			Send(HttpMethod.Put, string.Empty, json, OnSetSuccess, OnSetFailed);
		}

		public void UpdateValue(string json)
		{
			Send(HttpMethod.Patch, string.Empty, json, OnUpdateSuccess, OnUpdateFailed);
		}

		public void Delete()
		{
			Send(HttpMethod.Delete, string.Empty, null, OnDeleteSuccess, OnDeleteFailed);
		}

		void Send(HttpMethod method, string param, string json, Action<Firebase, DataSnapshot> success, Action<Firebase, FirebaseError> failed)
		{
			HttpRequestMessage request = new HttpRequestMessage(method, host + path + ".json" + param);
			if(json != null) {
				request.Content = new StringContent(json, Encoding.UTF8, "application/json");
			}
			FirebaseManager.Run(Wait(Fetch(request), success, failed));
		}

		static async Task<Tuple<int, string>> Fetch(HttpRequestMessage request)
		{
			using(HttpResponseMessage response = await client.SendAsync(request)) {
				return Tuple.Create((int)response.StatusCode, await response.Content.ReadAsStringAsync());
			}
		}

		IEnumerator Wait(Task<Tuple<int, string>> task, Action<Firebase, DataSnapshot> success, Action<Firebase, FirebaseError> failed)
		{
			while(!task.IsCompleted) {
				yield return null;
			}
			if(task.Status == TaskStatus.RanToCompletion && task.Result.Item1 >= 200 && task.Result.Item1 < 300) {
				if(success != null) success(this, new DataSnapshot(task.Result.Item2));
			} else if(failed != null) {
				if(task.Status == TaskStatus.RanToCompletion) {
					failed(this, new FirebaseError(task.Result.Item1, task.Result.Item2));
				} else {
					failed(this, new FirebaseError(0, task.Exception.GetBaseException().Message));
				}
			}
		}
	}

	// Runs the request coroutines; kept across scene loads.
	class FirebaseManager : MonoBehaviour
	{
		static FirebaseManager instance;

		public static void Run(IEnumerator routine)
		{
			if(instance == null) {
				instance = new GameObject("FirebaseManager").AddComponent<FirebaseManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			instance.StartCoroutine(routine);
		}
	}
}
