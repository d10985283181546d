// Stand-in for the Unity engine (not Unity's code): objects, components, messages, Invoke and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Method)] public class RPC : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public Type type; public RequireComponent(Type type) { this.type = type; } }

	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;

		// as in Unity, a destroyed object compares equal to null
		public static bool operator ==(Object a, Object b) {
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		/// <summary>
		/// Equals is plain reference identity here, so a destroyed object does not Equals null;
		/// Unity's Equals treats it as null, as == does.
		/// </summary>
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		public static Object Instantiate(Object original) {
			GameObject source = original is Component c ? c.gameObject : (GameObject)original;
			GameObject copy = Engine.Clone(source);
			return original is Component ? copy.GetComponent(original.GetType()) : copy;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object copy = Instantiate(original);
			Transform t = copy is Component c ? c.transform : ((GameObject)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}
		public static void Destroy(Object o) { if (o != null) Engine.destroyQueue.Add(o); }
		public static void DontDestroyOnLoad(Object o) {
			GameObject go = o is Component c ? c.gameObject : (GameObject)o;
			go.keep = true;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keep, inScene, selfActive = true;
		public int layer;
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.Register(this);
		}

		public bool active {
			get => selfActive;
			set {
				if (selfActive == value) return;
				selfActive = value;
				// Switching an object off calls nothing here; Unity sends OnDisable to its enabled
				// scripts.
				if (value) Engine.Activated(this);
			}
		}

		public void SetActiveRecursively(bool state) {
			active = state;
			foreach (Transform child in transform.children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		public static GameObject Find(string name) =>
			Engine.objects.FirstOrDefault(o => !o.destroyed && o.selfActive && o.name == name);

		public Component AddComponent(Type type) {
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(string type) {
			foreach (Component c in components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type && !c.destroyed) return c;
			return null;
		}

		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public Animation animation => GetComponent<Animation>();
		public Renderer renderer => GetComponent<Renderer>();
		public GUIText guiText => GetComponent<GUIText>();
		public GUITexture guiTexture => GetComponent<GUITexture>();

		public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string method, object value, SendMessageOptions options) {
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) received |= Engine.Call(c, method, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void BroadcastMessage(string method, object value) => BroadcastMessage(method, value, SendMessageOptions.RequireReceiver);
		/// <summary>
		/// options is ignored and each object is sent DontRequireReceiver, so a broadcast no script
		/// receives logs nothing; Unity logs an error for that case under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string method, object value, SendMessageOptions options) {
			foreach (GameObject go in transform.Tree())
				go.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public void SendMessage(string method) => gameObject.SendMessage(method);
		public void SendMessage(string method, object value) => gameObject.SendMessage(method, value);
		public void BroadcastMessage(string method, object value) => gameObject.BroadcastMessage(method, value);
		public void BroadcastMessage(string method, object value, SendMessageOptions options) => gameObject.BroadcastMessage(method, value, options);
		public Rigidbody rigidbody => gameObject.rigidbody;
		public Collider collider => gameObject.collider;
		public Animation animation => gameObject.animation;
		public Renderer renderer => gameObject.renderer;
		public GUIText guiText => gameObject.guiText;
		public GUITexture guiTexture => gameObject.guiTexture;
		public AudioSource audio => GetComponent<AudioSource>();
		public NetworkView networkView => GetComponent<NetworkView>();
	}

	public class Behaviour : Component {
		bool isEnabled = true;
		public bool enabled {
			get => isEnabled;
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				// Disabling calls nothing here; Unity calls OnDisable.
				if (value && this is MonoBehaviour m && m.awoken && gameObject.selfActive) Engine.Call(this, "OnEnable", null);
			}
		}
	}

	public class Coroutine { internal IEnumerator routine; internal float wakeTime; internal int wakeFrame; internal MonoBehaviour owner; internal bool done; }

	public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal int guiDepth;

		public static void print(object message) => Debug.Log(message);

		public void Invoke(string method, float time) =>
			Engine.invokes.Add(new Engine.Pending { owner = this, method = method, time = Time.time + time });

		public Coroutine StartCoroutine(IEnumerator routine) {
			var co = new Coroutine { routine = routine, owner = this };
			Engine.Step(co);
			if (!co.done) Engine.coroutines.Add(co);
			return co;
		}
		public Coroutine StartCoroutine(string method) => StartCoroutine(method, null);
		public Coroutine StartCoroutine(string method, object value) {
			MethodInfo m = Engine.Method(GetType(), method, value == null ? 0 : 1) ?? Engine.Method(GetType(), method, 0);
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
		}
	}

	public class Transform : Component {
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get => parentTransform;
			set {
				Vector3 p = position; Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				// World position and rotation are restored but localScale is left unchanged;
				// Unity's parent setter keeps world scale too.
				position = p; rotation = r;
			}
		}

		public Vector3 position {
			// The parent's scale is not applied here; Unity scales localPosition by it before
			// rotating.
			get => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
			set => localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
		}

		public Quaternion rotation {
			get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
			set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public int childCount => children.Count;
		/// <summary>
		/// Only direct children are matched, by exact name; Unity's Find also takes a path such as
		/// "arm/hand".
		/// </summary>
		public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

		public void LookAt(Vector3 target) {
			Vector3 dir = target - position;
			if (dir.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(dir);
		}

		public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
		public void Rotate(float x, float y, float z, Space space) {
			if (space == Space.Self) Rotate(x, y, z);
			else rotation = Quaternion.Euler(x, y, z) * rotation;
		}

		// this object and every one below it
		internal IEnumerable<GameObject> Tree() {
			yield return gameObject;
			foreach (Transform child in children.ToArray())
				foreach (GameObject go in child.Tree()) yield return go;
		}
	}
}
