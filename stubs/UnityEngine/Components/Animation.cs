// Stand-in for the Unity engine: the legacy Animation component, AnimationState, AnimationClip (time and weights, no posing).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class TrackedReference {
		protected TrackedReference() {}
	}

	public class AnimationClip : Object {
		public AnimationClip() {}
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState : TrackedReference {
		readonly List<Transform> mixing = new List<Transform>();
		// Where weight is heading, how fast (per second), and whether the state stops when it reaches 0.
		internal float targetWeight, fadeRate;
		internal bool stopAfterFade;

		internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode) {
			this.clip = clip;
			this.name = name;
			this.wrapMode = clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : wrapMode;
		}

		public string name { get; private set; }
		public AnimationClip clip { get; private set; }
		public float time { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public bool enabled { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }

		public void AddMixingTransform(Transform mix, bool recursive = true) { if (!mixing.Contains(mix)) mixing.Add(mix); }
		public void RemoveMixingTransform(Transform mix) { mixing.Remove(mix); }

		internal void FadeTo(float target, float fadeLength, bool stop) {
			if (!enabled) {
				enabled = true;
				weight = 0f;
			}
			targetWeight = target;
			fadeRate = fadeLength > 0f ? 1f / fadeLength : 0f;
			if (fadeLength <= 0f) weight = target;
			stopAfterFade = stop;
		}

		internal void Stop() {
			enabled = false;
			time = 0f;
			stopAfterFade = false;
		}
	}

	// One state per clip name. Every frame the playing states advance by deltaTime * speed; a state
	// that neither loops nor clamps stops at the end of its clip.
	public class Animation : Behaviour, IEnumerable {
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		readonly List<AnimationState> states = new List<AnimationState>();
		bool started;

		// A clip under a name already taken replaces it.
		public void AddClip(AnimationClip clip, string newName) {
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(clip, newName, wrapMode));
		}

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }
		public int GetClipCount() { return states.Count; }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		// The default clip.
		public bool Play() {
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}

		// Stops the other states of the same layer.
		public bool Play(string animation) {
			started = true;
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in states) if (o != s && o.layer == s.layer) o.Stop();
			s.FadeTo(1f, 0f, false);
			return true;
		}

		// Fades the state in and the other states of its layer out; those stop once faded.
		public void CrossFade(string animation, float fadeLength = 0.3f) {
			started = true;
			AnimationState s = this[animation];
			if (s == null) return;
			foreach (AnimationState o in states) if (o != s && o.enabled && o.layer == s.layer) o.FadeTo(0f, fadeLength, true);
			s.FadeTo(1f, fadeLength, false);
		}

		// Fades the state's weight to targetWeight; the other states are left alone.
		public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) {
			started = true;
			AnimationState s = this[animation];
			if (s != null) s.FadeTo(targetWeight, fadeLength, false);
		}

		public void Stop() {
			started = true;
			foreach (AnimationState s in states) s.Stop();
		}

		public void Stop(string name) {
			started = true;
			AnimationState s = this[name];
			if (s != null) s.Stop();
		}

		internal override void EngineTick(float deltaTime) {
			if (!started && playAutomatically) Play();
			started = true;
			foreach (AnimationState s in states) {
				if (!s.enabled) continue;
				s.weight = Mathf.MoveTowards(s.weight, s.targetWeight, deltaTime * s.fadeRate);
				if (s.stopAfterFade && s.weight <= 0f) {
					s.Stop();
					continue;
				}
				s.time += deltaTime * s.speed;
				bool keeps = s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong || s.wrapMode == WrapMode.ClampForever;
				if (!keeps && s.time >= s.length) s.Stop();
			}
		}
	}
}
