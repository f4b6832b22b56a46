// Stand-in for the Unity engine: AudioSource (keeps time, no sound), AudioClip.
namespace UnityEngine {
	public class AudioClip : Object {
		AudioClip() {}
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
		}
	}

	// A playing source advances time by deltaTime * pitch; without loop it stops at the clip's end.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		float level = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		public float panStereo;
		public float dopplerLevel = 1f;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float spread;
		public int priority = 128;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		bool started;

		public float volume { get { return level; } set { level = Mathf.Clamp01(value); } }
		public float pan { get { return panStereo; } set { panStereo = value; } }
		public float panLevel { get { return spatialBlend; } set { spatialBlend = value; } }
		public bool isPlaying { get; private set; }
		public float time { get; set; }

		public void Play() {
			started = true;
			time = 0f;
			isPlaying = clip != null;
		}

		public void Stop() {
			started = true;
			time = 0f;
			isPlaying = false;
		}

		internal override void EngineTick(float deltaTime) {
			// Play-on-awake starts the source on its first tick here, while Unity starts it when
			// it awakes; a Play or Stop before that first tick means it is not played again.
			if (!started && playOnAwake) Play();
			started = true;
			if (!isPlaying) return;
			if (clip == null) {
				Stop();
				return;
			}
			time += deltaTime * pitch;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else Stop();
		}
	}
}
