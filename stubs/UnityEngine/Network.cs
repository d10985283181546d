// Stand-in for the Unity engine (not Unity's code): web requests over HTTP, and a network that keeps the RPCs sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW {
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static readonly List<Task> inFlight = new List<Task>();
		readonly Task<string> request;
		public WWW(string url) {
			Engine.Log("web request: " + url);
			request = Get(url);
			lock (inFlight) { inFlight.RemoveAll(t => t.IsCompleted); inFlight.Add(request); }
		}
		/// <summary>For the host at its end: lets the requests still in flight finish, each bounded by the timeout.</summary>
		public static void Finish() {
			Task[] pending;
			lock (inFlight) pending = inFlight.ToArray();
			try { Task.WaitAll(pending); } catch (AggregateException) { }
		}
		static async Task<string> Get(string url) {
			using HttpResponseMessage response = await client.GetAsync(url);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStringAsync();
		}
		public bool isDone => request.IsCompleted;
		public string error => request.IsFaulted ? request.Exception.InnerException.Message : null;
		public string data => request.IsCompletedSuccessfully ? request.Result : "";
		public static string EscapeURL(string s) => Uri.EscapeDataString(s);
	}

	public enum NetworkPeerType { Disconnected, Server, Client }
	public enum RPCMode { Server, Others, All }

	public static class Network {
		public static NetworkPeerType peerType = NetworkPeerType.Disconnected;
		public static void Disconnect() { peerType = NetworkPeerType.Disconnected; }
	}

	public class NetworkView : Behaviour {
		/// <summary>Every RPC sent, name and arguments, for the host and tests to read.</summary>
		public static readonly List<(string name, object[] args)> Sent = new List<(string, object[])>();

		public void RPC(string name, RPCMode mode, params object[] args) {
			Sent.Add((name, args));
			Engine.Log("rpc: " + name + "(" + string.Join(", ", args) + ")");
		}

		/// <summary>An RPC from the peer: calls the [RPC] method of that name on this object.</summary>
		public void Receive(string name, params object[] args) {
			foreach (Component c in gameObject.components.ToArray()) {
				var m = c.GetType().GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (m != null && m.IsDefined(typeof(RPC), false)) m.Invoke(c, args);
			}
		}
	}
}
