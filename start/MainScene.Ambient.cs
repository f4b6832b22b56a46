using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Day and night (the light controller with one light set per time of day, its key and fill lights, the
/// moon), the device filters of the lights and the frame rate, and the on-screen labels (frame-rate
/// counter, version).
/// </summary>
public static partial class MainScene {

	/// <summary>A whole day in a minute of game time: day, dusk, night, dawn.</summary>
	public const float DayLength = 20f, DuskLength = 10f, NightLength = 20f, DawnLength = 10f;

	static partial void BuildAmbient() {
		var key = new GameObject("KeyLight").AddComponent<Light>();
		key.shadows = LightShadows.Soft;
		// Shadows only on devices with a fast GPU.
		var shadows = key.gameObject.AddComponent<ShadowFilter>();
		shadows.ShadowDeviceLockFilter = Filter("Shadows", ScriptableObject.CreateInstance<DeviceLockAndroidFastGPU>());

		var fill = new GameObject("FillLight").AddComponent<Light>();
		// A slow GPU drops the fill light (the light controller still sets its colour).
		fill.gameObject.AddComponent<DeviceLock>().LockFilter = Filter("FillLight", ScriptableObject.CreateInstance<DeviceLockAndroidSlowGPU>());

		var lights = new GameObject("LightController").AddComponent<LightController>();
		lights.AmbientLight = new GameObject("AmbientLight").transform;
		lights.AmbientLight.position = new Vector3(0, 100, 0);
		lights.KeyLight = key;
		lights.FillLight = fill;
		lights.LightCycle = new[] {
			LightSet(DayTime.Day, DayLength, 0, new Color(0.6f, 0.7f, 0.8f), 0.8f, new Vector3(50, 30, 0), new Color(1f, 0.95f, 0.85f), 1f, 0.6f),
			LightSet(DayTime.Dusk, DuskLength, 1, new Color(0.7f, 0.5f, 0.5f), 0.6f, new Vector3(10, 80, 0), new Color(1f, 0.6f, 0.3f), 0.7f, 0.4f),
			LightSet(DayTime.Night, NightLength, 2, new Color(0.2f, 0.25f, 0.45f), 0.4f, new Vector3(60, -60, 0), new Color(0.4f, 0.5f, 0.8f), 0.3f, 0.2f),
			LightSet(DayTime.Dawn, DawnLength, 3, new Color(0.6f, 0.5f, 0.6f), 0.5f, new Vector3(10, -80, 0), new Color(1f, 0.7f, 0.6f), 0.6f, 0.4f),
		};
		lights.gameObject.AddComponent<FrameRate>();

		// The moon circles its holder, which follows the camera, once a day.
		var holder = new GameObject("MoonHolder").transform;
		var moon = new GameObject("Moon");
		moon.transform.SetParent(holder, false);
		moon.AddComponent<MeshFilter>().sharedMesh = Placeholders.Quad();
		moon.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Nature/Moon"));
		moon.AddComponent<Moon>().Holder = holder;

		var labels = new GameObject("Labels");
		labels.AddComponent<FPSCounter>();
		labels.AddComponent<Version>().build = "1.0";
	}

	static LightSet LightSet(DayTime time, float duration, int sky, Color ambient, float ambientIntencity, Vector3 keyEuler, Color key, float keyIntencity, float shadow) {
		var set = ScriptableObject.CreateInstance<LightSet>();
		set.name = time.ToString();
		set.DayTime = time;
		set.Duration = duration;
		set.SkyTexture = sky;
		set.AmbientPosition = new Vector3(0, 100, 0);
		set.AmbientColor = ambient;
		set.AmbientIntencity = ambientIntencity;
		set.KeyDirection = Quaternion.Euler(keyEuler);
		set.KeyColor = key;
		set.KeyIntencity = keyIntencity;
		// The fill light comes from the other side, bluish and weaker.
		set.FillDirection = Quaternion.Euler(30, keyEuler.y + 180, 0);
		set.FillColor = Color.Lerp(ambient, new Color(0.5f, 0.6f, 0.9f), 0.5f);
		set.FillIntencity = keyIntencity * 0.4f;
		set.ShadowStrength = shadow;
		set.ShadowBias = 0.3f;
		set.BloomThreshhold = 0.9f;
		set.BloomIntensity = 0.5f;
		return set;
	}

	/// <summary>
	/// A device filter asset with its checks; it evaluates them on the stand-in's SystemInfo and Screen in
	/// its OnEnable, which runs once the scene is built, as when the engine loads the asset.
	/// </summary>
	internal static DeviceLockFilter Filter(string name, params DeviceLockAndroid[] checks) {
		var filter = ScriptableObject.CreateInstance<DeviceLockFilter>();
		filter.name = name;
		filter.LockObjects = checks;
		filter.LockObjectsOptional = new DeviceLockAndroid[0];
		return filter;
	}

	static partial void ShowAmbient(TextWriter w) {
		var lights = LightController.Instance;
		if(lights != null && lights.LightCycle.Length > 0) {
			var next = lights.LightCycle[(lights.currentLightSet + 1) % lights.LightCycle.Length];
			w.WriteLine("time of day: {0}, turning to {1} ({2}%)", lights.DayTime, next.DayTime, Mathf.RoundToInt(lights.NormalizedTime * 100));
		}
		var moon = Moon.Instance;
		if(moon != null) {
			var rend = moon.GetComponent<Renderer>();
			w.WriteLine("moon: {0}", rend != null && rend.enabled ? "up" : "down");
		}
		var sounds = EngineHost.AllObjects.SelectMany(o => o.GetComponents<AudioSource>())
			.Where(s => s.isPlaying && s.clip != null).Select(s => s.clip.name + " " + Commands.F(s.volume)).ToList();
		w.WriteLine("sounds: {0}", sounds.Count > 0 ? string.Join(", ", sounds) : "none");
	}
}
