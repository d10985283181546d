/*
 * Holds the game's start-up settings as static state: Initialize takes a host-supplied parameter
 * dictionary once, falls back to built-in defaults key by key, and stores the results in private
 * fields that the getters return. Initialize must run before SetBrandingPath, GetTrackingParams or
 * GetJavaTracking, which read dictionaries it sets. At its end, ParseUrl URL-decodes the tracking
 * string, splits off the target address, and derives the send method and four per-event send
 * flags. GetIdString and GetJavaTracking combine the stored ids into strings for tracking
 * requests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalreVo {

	public class Constants {
		//	Kind of a stand-in for query string parameters given to game in other projects
		private static Dictionary<string, string> __mainParameters;
		/// <summary>
		/// Set on the first Initialize call; later calls are ignored, so the first parameter set
		/// wins.
		/// </summary>
		private static bool __initialized = false;
		private static string __sessionId;
		private static string __playerId;
		private static string __uniqueId;
		private static string __multiplayId;
		private static string __swlist;
		private static string __brandingPath;
		private static string __copyright;
		private static string __quiturl;
		private static string __scoreurl;
		private static string __multiplayurl;
		private static string __trackingurl;
		/// <summary>
		/// Created empty by ParseUrl; null until Initialize has run.
		/// </summary>
		private static Dictionary<string, string> __trackingParams;
		private static string __flashVersion;
		private static string __gameData;
		private static string __gameVersion;
		private static double __downloadTime;
		private static double __systemSpeed;
		/// <summary>
		/// Per-event send flags, derived in ParseUrl from the events setting of the tracking
		/// string.
		/// </summary>
		private static bool __sendLoad;
		private static bool __sendPlay;
		private static bool __sendGameover;
		private static bool __sendQuit;
		private static string __sendMethod;

		public static string GetStingerPath() {
			return __swlist;
		}

		public static void SetBrandingPath(string p) {
			// Overrides the path only when the host parameters had no sw9 key; this reads
			// __mainParameters, so it throws if called before Initialize.
			if (!__mainParameters.ContainsKey("sw9")) {
				__brandingPath = p;
			}
		}


		public static string GetBrandingPath() {
			return __brandingPath;
		}


		public static string GetSessionId() {
			return __sessionId;
		}

		public static string GetPlayerId() {
			return __playerId;
		}

		public static string GetUniqueId() {
			return __uniqueId;
		}

		public static string GetMultiplayId() {
			return __multiplayId;
		}


		public static string GetCopyright() {
			return __copyright;
		}

		public static string GetQuitUrl() {
			return __quiturl;
		}

		public static string GetScoreUrl() {
			return __scoreurl;
		}

		public static string GetTrackingUrl() {
			return __trackingurl;
		}

		public static string GetMultiplayUrl() {
			return __multiplayurl;
		}

		public static string GetFlashVersion() {
			return __flashVersion;
		}

		internal static string GetGameData() {
			return __gameData;
		}

		public static string GetGameVersion() {
			return __gameVersion;
		}

		internal static double GetDownloadTime() {
			return __downloadTime;
		}

		internal static double GetSystemSpeed() {
			return __systemSpeed;
		}

		public static bool GetSendLoad()
		{
			return __sendLoad;
		}


		public static bool GetSendPlay()
		{
			return __sendPlay;
		}


		public static bool GetSendGameover()
		{
			return __sendGameover;
		}

		public static bool GetSendQuit()
		{
			return __sendQuit;
		}


		public static string GetSendMethod()
		{
			return __sendMethod;
		}


		internal static void Initialize(Dictionary<string, string> mainParameters, string gData, string gVersion, double dTime) {
			// Rebuilt on every call but consulted only on the first.
			Dictionary<string, string> defaultParameters = new Dictionary<string, string>() {
				{"sw1", "/wrapup.do?id=100"},
				{"sw2", "CopyrightSponsorCo"},
				{"sw3", "YOUR-PLAYER-ID"},
				{"sw4", "%2Fsubmit-score.do%3Fgame_id%3D18252%26"},
				{"sw5", ""},
				{"sw6", "100"},
				{"sw7", "method%3Dget%26events%3D1111%26url%3Dhttp%3A%2F%2Fdev.games.example%2Fgame-track.do%3Fuuid%3DYOUR-TRACKING-UUID%26"},
				{"sw8", ""},
				{"sw9", "./us"},
				{"swlist", "stinger.swf"},
				{"session_id", "-1"},
			};

			if (!__initialized) {
				__mainParameters = mainParameters;
				__initialized = true;
				// Null game data or version is stored as an empty string.
				gData = gData == null ? "" : gData;
				gVersion = gVersion == null ? "" : gVersion;

				// session_id and sw3 fall back to the default when missing or empty; the keys
				// below check presence only, so an empty sw6 is kept as an empty id.
				__sessionId = !(__mainParameters.ContainsKey("session_id") && __mainParameters["session_id"].Length != 0) ? defaultParameters["session_id"] : __mainParameters["session_id"];
				__playerId = !(__mainParameters.ContainsKey("sw3") && __mainParameters["sw3"].Length != 0) ? defaultParameters["sw3"] : __mainParameters["sw3"];
				__uniqueId = !__mainParameters.ContainsKey("sw6") ? defaultParameters["sw6"] : __mainParameters["sw6"];
				__multiplayId = "";
				__swlist = !__mainParameters.ContainsKey("swlist") ? defaultParameters["swlist"] : __mainParameters["swlist"];
				__brandingPath = !__mainParameters.ContainsKey("sw9") ? defaultParameters["sw9"] : __mainParameters["sw9"];
				__copyright = !__mainParameters.ContainsKey("sw2") ? defaultParameters["sw2"] : __mainParameters["sw2"];
				__quiturl = !__mainParameters.ContainsKey("sw1") ? defaultParameters["sw1"] : __mainParameters["sw1"];
				__scoreurl = !__mainParameters.ContainsKey("sw4") ? defaultParameters["sw4"] : __mainParameters["sw4"];
				__multiplayurl = !__mainParameters.ContainsKey("sw5") ? defaultParameters["sw5"] : __mainParameters["sw5"];
				// When sw7 is supplied, the separate events and url parameters are appended to it,
				// each empty if absent; ParseUrl splits the combined string again.
				__trackingurl = __mainParameters.ContainsKey("sw7") ? __mainParameters["sw7"] + "&events=" + (!__mainParameters.ContainsKey("events") ? "" : __mainParameters["events"]) + "&url=" + (!__mainParameters.ContainsKey("url") ? "" : __mainParameters["url"]) : defaultParameters["sw7"];
				__flashVersion = "10,0,22,87";
				__gameData = gData;
				__gameVersion = gVersion;
				__downloadTime = dTime;
				// GetSpeed returns 0, so the stored system speed is 0.
				__systemSpeed = GetSpeed();
				// Must stay last: ParseUrl reads and rewrites the __trackingurl set above.
				ParseUrl();
			}
		}

		private static double GetSpeed() {
			return 0;
		}

		public static string GetIdString() {
			// Plain concatenation with no separator, e.g. player "abc", session "-1", unique "100"
			// give "abc-1100".
			return __playerId + __sessionId + __uniqueId;
		}



		public static string GetTrackingParams()
		{
			string res = "";
			foreach (string key in __trackingParams.Keys)
			{
				// Pairs follow the dictionary's enumeration order and values are not escaped.
				res += "&" + key + "=" + __trackingParams[key];
			}
			return res;
		}

		public static string GetJavaTracking(string action, double rn, string hash) {
			// rn is appended with double's default ToString formatting, and the hash goes last as
			// cr.
			string res = "action=" + action + "&userid=" + __playerId + "&sid=" + __sessionId + "&gameid=" + __uniqueId + "&rn=" + rn + GetTrackingParams() + "&cr=" + hash;
			return res;
		}



		private static void ParseUrl()
		{
			string[] splitArr;
			string val;
			__trackingParams = new Dictionary<string, string>();
			// Decoding first turns encoded separators such as %26 and %3D into & and =, which the
			// splits below depend on.
			__trackingurl = System.Web.HttpUtility.UrlDecode(__trackingurl);
			if (__trackingurl.IndexOf("url=") != -1)
			{
				// The text before "url=" holds the method and events settings; the text after it
				// becomes the tracking address.
				splitArr = __trackingurl.Split(new string[] { "url=" }, StringSplitOptions.None);
				string[] trackingSettings;
				int count;
				string setting;
				string[] keyValue;
				string scoreTracking = splitArr[0];
				__trackingurl = splitArr[1];
				//	Pulling sendLoad, sendPlay, sendGameover, sendQuit and method
				if (scoreTracking.IndexOf("&") != -1)
				{
					// Example: "method=post&&events=0111&" splits, empty entries dropped, into
					// "method=post" and "events=0111", giving method POST, load off, and play,
					// gameover and quit on.
					trackingSettings = scoreTracking.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
					__sendQuit = __sendGameover = __sendPlay = __sendLoad = true;
					// Only the first two settings are read; if neither mentions method,
					// __sendMethod keeps its earlier value.
					for (count = 0; count < 2 && count < trackingSettings.Length; count++)
					{
						setting = trackingSettings[count];
						if (setting.IndexOf("method") != -1)
						{
							keyValue = setting.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
							__sendMethod = keyValue[1].ToUpper();
						}
						else {
							keyValue = setting.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
							// Missing digits count as on: "10" pads to "1011", so only play is
							// turned off.
							val = (keyValue.Length > 1 ? keyValue[1] : "").PadRight(4, '1');
							__sendLoad = val[0] != '0';
							__sendPlay = val[1] != '0';
							__sendGameover = val[2] != '0';
							__sendQuit = val[3] != '0';
						}
					}
				}
				else {
					// With no & there is at most one setting, so method and events are each tested
					// on the same text; no method means GET, no events means all four flags on.
					if (scoreTracking.IndexOf("method") != -1)
					{
						keyValue = scoreTracking.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
						__sendMethod = keyValue[1].ToUpper();
					}
					else {
						__sendMethod = "GET";
					}
					if (scoreTracking.IndexOf("events") != -1)
					{
						keyValue = scoreTracking.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
						val = (keyValue.Length > 1 ? keyValue[1] : "").PadRight(4, '1');
						__sendLoad = val[0] != '0';
						__sendPlay = val[1] != '0';
						__sendGameover = val[2] != '0';
						__sendQuit = val[3] != '0';
					}
					else {
						__sendQuit = __sendGameover = __sendPlay = __sendLoad = true;
					}
				}
			}
			else {
				// No url= part: GET with every event sent, and the decoded tracking string is kept
				// whole.
				__sendMethod = "GET";
				__sendQuit = __sendGameover = __sendPlay = __sendLoad = true;
			}
		}

	}
}
