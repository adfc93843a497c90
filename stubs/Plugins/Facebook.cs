// Stand-in for the Facebook SDK pieces the game calls (FB, the result interfaces, AccessToken) and
// the sample helper Util. Facebook is a sign-in service and is not rebuilt: no one is ever logged
// in, and every request answers its callback at once with an error saying so.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity {

	public interface IResult {
		string Error { get; }
		string RawResult { get; }
	}

	public interface IGraphResult : IResult {
		Texture2D Texture { get; }
	}

	public interface IAppInviteResult : IResult { }

	public class AccessToken { }

	public sealed class FB {
		const string NotLoggedIn = "Facebook is not available: no one is logged in";

		class Result : IGraphResult, IAppInviteResult {
			public string Error { get { return NotLoggedIn; } }
			public string RawResult { get { return null; } }
			public Texture2D Texture { get { return null; } }
		}

		public static bool IsLoggedIn { get { return false; } }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback) {
			callback(new Result());
		}

		public sealed class Mobile {
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback) {
				callback(new Result());
			}
		}
	}

	public static class Util {
		// The Graph API path of a profile picture, answered as JSON rather than a redirect.
		public static string GetPictureURL(string facebookID, int width, int height) {
			return "/" + facebookID + "/picture?width=" + width + "&height=" + height + "&redirect=false";
		}

		// A flat JSON object as strings (nested values keep their JSON text).
		public static Dictionary<string, string> DeserializeJSONProfile(string response) {
			Dictionary<string, string> profile = new Dictionary<string, string>();
			using(JsonDocument doc = JsonDocument.Parse(response)) {
				foreach(JsonProperty p in doc.RootElement.EnumerateObject())
					profile[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
			}
			return profile;
		}
	}
}
