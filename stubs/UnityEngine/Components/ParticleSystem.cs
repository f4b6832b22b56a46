// Stand-in for the Unity engine: ParticleSystem (counts particles: emitted, then gone after their lifetime).
using System.Collections.Generic;

namespace UnityEngine {
	public class ParticleSystem : Component {
		public bool enableEmission = true;
		public Color startColor = Color.white;
		public float startRotation;
		public float startSize = 1f;
		public float startLifetime = 5f;
		public float emissionRate = 10f;
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;
		readonly List<float> lifeLeft = new List<float>();
		float playTime, due;
		bool started;

		public bool isPlaying { get; private set; }

		public void Emit(int count) { for (int i = 0; i < count; i++) lifeLeft.Add(startLifetime); }

		public void Play() {
			started = true;
			if (!isPlaying) playTime = 0f;
			isPlaying = true;
		}

		public void Stop() {
			started = true;
			isPlaying = false;
		}

		// While playing with emission on, emits emissionRate a second; without loop it plays for duration.
		internal override void EngineTick(float deltaTime) {
			if (!started && playOnAwake) Play();
			started = true;
			for (int i = 0; i < lifeLeft.Count; i++) lifeLeft[i] -= deltaTime;
			lifeLeft.RemoveAll(t => t <= 0f);
			if (!isPlaying) return;
			playTime += deltaTime;
			if (enableEmission) {
				due += emissionRate * deltaTime;
				Emit((int)due);
				due -= (int)due;
			}
			if (!loop && playTime >= duration) isPlaying = false;
		}
	}
}
