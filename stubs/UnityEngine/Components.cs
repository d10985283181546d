// Stand-in for the Unity engine (not Unity's code): renderers, particles, camera, animation and sound, as plain holders.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Shader : Object {
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
		public Material[] materials => new[] { material };
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public class ParticleEmitter : Component {
		public bool emit;
		public float minEmission, maxEmission;
		public void ClearParticles() { }
	}

	public class Projector : Behaviour { }

	public class Camera : Behaviour {
		public static Camera main => Engine.objects.Where(o => o.active && !o.destroyed).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
	}

	public enum WrapMode { Default, Once, Loop }

	public class AnimationState {
		public string name;
		public float length = 1, speed = 1, time;
		public WrapMode wrapMode;
		public float normalizedTime { get => time / length; set => time = value * length; }
		internal AnimationState Copy() => (AnimationState)MemberwiseClone();
	}

	public class Animation : Behaviour {
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing;

		/// <summary>For the host: gives the object a clip of this name and length.</summary>
		public void AddState(string name, float length) => states[name] = new AnimationState { name = name, length = length };

		// a copy made by Instantiate gets states of its own, as in Unity
		internal void OwnStates() {
			states = states.ToDictionary(p => p.Key, p => p.Value.Copy());
			if (playing != null) playing = states[playing.name];
		}

		public AnimationState this[string name] => states.TryGetValue(name, out AnimationState s) ? s : null;

		public void Play(string name) {
			if (playing != this[name]) this[name].time = 0;
			playing = this[name];
		}
		public void CrossFade(string name) => Play(name);
		public void CrossFade(string name, float fadeLength) => Play(name);
		public bool IsPlaying(string name) => playing != null && playing.name == name;

		// a playing state runs on; one that plays once stops at its end
		internal void Advance(float dt) {
			if (playing == null || !enabled) return;
			playing.time += dt * playing.speed;
			if (playing.wrapMode != WrapMode.Loop && playing.time >= playing.length) { playing.time = 0; playing = null; }
		}
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	public class AudioSource : Behaviour {
		public float volume = 1, pitch = 1;
		// heard unless the listener is silenced
		public void Play() { if (AudioListener.volume > 0) Engine.Log("sound: " + name); }
		// after a delay in samples at 44.1 kHz, in real time
		public void Play(ulong delay) => Engine.later.Add((Time.realtimeSinceStartup + delay / 44100f, Play));
	}
}
