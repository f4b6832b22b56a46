/*
 * Runs a looping day cycle by blending between consecutive LightSet assets and pushing the result
 * to global shader properties, the key and fill lights, and public fields read elsewhere. Start
 * caches shader property IDs, totals the cycle length, finds when night begins and picks a random
 * set and time to start from. Each Update advances the clock, steps to the next or previous set
 * when the time leaves the current one, raises OnLightChanged part way through a set and blends
 * the current set toward the next.
 */
using UnityEngine;

/// <summary>
/// Holds one phase of the cycle: sky texture index, ambient, key and fill lighting, shadow and
/// bloom values, and how many seconds the phase lasts.
/// </summary>
public class LightSet : ScriptableObject {

	public DayTime DayTime;

	public int SkyTexture;
	public Vector3 AmbientPosition;
	public Color AmbientColor;
	[Range(0f,1f)]
	public float AmbientIntencity;

	public Quaternion KeyDirection;
	public Color KeyColor;
	[Range(0f,1f)]
	public float KeyIntencity;

	public Quaternion FillDirection;
	public Color FillColor;
	[Range(0f,1f)]
	public float FillIntencity;

	[Range(0f,1f)]
	public float ShadowStrength;
	[Range(0f,2f)]
	public float ShadowBias;

	public float Duration = 1f;

	[Range(0f,1.5f)]
	public float BloomThreshhold;
	[Range(0f,2.5f)]
	public float BloomIntensity;

	[Range(0f,1f)]
	public float AmbientMinFill = 0.9f;
}

/// <summary>
/// ExecuteInEditMode lets Start and Update run in the editor as well as in play mode.
/// </summary>
[ExecuteInEditMode]
public class LightController : SingleBehaviour<LightController> {

	public LightSet[] LightCycle;

	public Transform AmbientLight;
	public Light KeyLight;
	public Light FillLight;

	[HideInInspector]
	public Texture2D CurrentSkyTexture,NextSkyTexture;
	[HideInInspector]
	public float Progress;

	private int _AmbientColor, _AmbientPosition, _KeyColor, _KeyDirection, _FillColor, _FillDirection;

	[HideInInspector]
	public int currentLightSet;
	private int nextLightSet;
	private float currentTime;
	[HideInInspector]
	public float NormalizedTime;
	[HideInInspector]
	public float BloomThreshhold,BloomIntensity;

	private TextureController texC;

	private float dayDuration,totalTime;
	public float NormalizedDayTime;
	public delegate void OnLightChangedDelegate(DayTime dayTime);
	public event OnLightChangedDelegate OnLightChanged;
	public float MidNightTime,MidNightTimeNormalized;

	void Start () {

		_AmbientColor = Shader.PropertyToID ("_AmbientColor");
		_AmbientPosition = Shader.PropertyToID ("_AmbientPosition");
		_KeyColor = Shader.PropertyToID ("_KeyColor");
		_KeyDirection = Shader.PropertyToID ("_KeyDirection");
		_FillColor = Shader.PropertyToID ("_FillColor");
		_FillDirection = Shader.PropertyToID ("_FillDirection");

		foreach (LightSet lightSet in LightCycle) {
			dayDuration += lightSet.Duration;
			if (lightSet.DayTime == DayTime.Night) {
				// Assigned on each Night set, so MidNightTime ends up as the start time of the
				// last Night set; with durations 10, 20 and 30 and the third set at night it is
				// 30.
				MidNightTime = dayDuration - lightSet.Duration;
			}
		}

		MidNightTimeNormalized = MidNightTime/dayDuration;

		currentLightSet = Random.Range (0, LightCycle.Length);
		nextLightSet = (currentLightSet + 1) % LightCycle.Length;
		currentTime = Random.Range (0, LightCycle [currentLightSet].Duration);

		// totalTime begins as the summed durations of the sets before the chosen one plus the
		// random offset, keeping NormalizedDayTime consistent with the starting set.
		for (int i = 0; i < currentLightSet; i++) {
			totalTime += LightCycle [i].Duration;
		}

		totalTime += currentTime;

		texC = TextureController.Instance;
	}

	// Update is called once per frame
	void Update () {
		currentTime += Time.deltaTime;
		totalTime += Time.deltaTime;

		NormalizedDayTime = Mathf.Repeat(totalTime, dayDuration)/dayDuration;

		// A negative time, which only ScrollTime can cause, steps back one set and carries the
		// remainder; each frame moves at most one set either way, so a shift longer than a set's
		// duration settles over several frames.
		if (currentTime < 0) {
			int lastLightSet = currentLightSet - 1;
			if (lastLightSet == -1) {
				lastLightSet = LightCycle.Length - 1;
			}

			currentTime = LightCycle [lastLightSet].Duration + currentTime;
			currentLightSet = lastLightSet;
			nextLightSet = (currentLightSet + 1) % LightCycle.Length;
		} else if (currentTime >= LightCycle[currentLightSet].Duration) {
			currentTime -= LightCycle [currentLightSet].Duration;
			currentLightSet = (currentLightSet + 1) % LightCycle.Length;
			nextLightSet = (currentLightSet + 1) % LightCycle.Length;
		}

		float previousTime = NormalizedTime;
		NormalizedTime = currentTime / LightCycle [currentLightSet].Duration;

		// Fires once per set, on the frame NormalizedTime crosses 0.4, reporting the DayTime of
		// the set being blended toward; in a 10 second set that is when currentTime passes 4.
		if (NormalizedTime >= 0.4f && previousTime < 0.4f) {
			if (OnLightChanged != null) {
				OnLightChanged (LightCycle [nextLightSet].DayTime);
			}
		}

		BlendLightSets (LightCycle [currentLightSet], LightCycle [nextLightSet], NormalizedTime);
	}

	void BlendLightSets (LightSet a, LightSet b, float p) {

		if (texC != null) {
			CurrentSkyTexture = texC.GetSkyBoxTexture (a.SkyTexture);
			NextSkyTexture = texC.GetSkyBoxTexture (b.SkyTexture);
		}

		Progress = p;

		Shader.SetGlobalColor (_AmbientColor, PrepareAmbiantColor (Color.Lerp (a.AmbientColor, b.AmbientColor, p), Mathf.Lerp (a.AmbientIntencity, b.AmbientIntencity, p),Mathf.Lerp (a.AmbientMinFill, b.AmbientMinFill, p)));

		Vector3 newPos = Vector3.Lerp (a.AmbientPosition, b.AmbientPosition, p);
		Shader.SetGlobalVector (_AmbientPosition, new Vector4 (newPos.x, newPos.y, newPos.z, 1));

		Color keyColor = Color.Lerp (a.KeyColor, b.KeyColor, p);

		Shader.SetGlobalColor (_KeyColor, PrepareColor (keyColor, Mathf.Lerp (a.KeyIntencity, b.KeyIntencity, p)));

		Quaternion keyQuaternion = Quaternion.Slerp (a.KeyDirection, b.KeyDirection, p);

		KeyLight.transform.rotation = keyQuaternion;

		// The shader gets the rotated Vector3.back, which points opposite the light's forward
		// direction, with w set to 1.
		Vector3 keyDir = keyQuaternion * Vector3.back;

		Shader.SetGlobalVector (_KeyDirection, new Vector4 (keyDir.x, keyDir.y, keyDir.z, 1));

		KeyLight.color = keyColor;

		KeyLight.shadowStrength = Mathf.Lerp (a.ShadowStrength, b.ShadowStrength, p);
		KeyLight.shadowBias = Mathf.Lerp (a.ShadowBias, b.ShadowBias, p);

		Color fillColor = Color.Lerp (a.FillColor, b.FillColor, p);

		Shader.SetGlobalColor (_FillColor, PrepareColor (fillColor, Mathf.Lerp (a.FillIntencity, b.FillIntencity, p)));

		Vector3 fillDir = (Quaternion.Slerp (a.FillDirection, b.FillDirection, p) * Vector3.back);


		Shader.SetGlobalVector (_FillDirection, new Vector4 (fillDir.x, fillDir.y, fillDir.z, 1));

		FillLight.light.color = fillColor;

		BloomThreshhold = Mathf.Lerp (a.BloomThreshhold, b.BloomThreshhold, p);
		BloomIntensity = Mathf.Lerp (a.BloomIntensity, b.BloomIntensity, p);
	}

	public DayTime DayTime {
		get {
			return LightCycle [currentLightSet].DayTime;
		}
	}

	/// <summary>
	/// Applies a single set without blending, leaving NextSkyTexture unchanged and Progress at 0.
	/// </summary>
	void ApplyLightSet (LightSet lightSet) {

		if (texC != null) {
			CurrentSkyTexture = texC.GetSkyBoxTexture (lightSet.SkyTexture);
		}

		Progress = 0;

		Shader.SetGlobalColor (_AmbientColor, PrepareAmbiantColor (lightSet.AmbientColor, lightSet.AmbientIntencity, lightSet.AmbientMinFill));

		Vector3 newPos = lightSet.AmbientPosition;
		Shader.SetGlobalVector (_AmbientPosition, new Vector4 (newPos.x, newPos.y, newPos.z, 1));

		Shader.SetGlobalColor (_KeyColor, PrepareColor(lightSet.KeyColor, lightSet.KeyIntencity));

		KeyLight.transform.rotation = lightSet.KeyDirection;

		Vector3 keyDir = lightSet.KeyDirection * Vector3.back;

		Shader.SetGlobalVector (_KeyDirection, new Vector4 (keyDir.x, keyDir.y, keyDir.z, 1));

		KeyLight.color = lightSet.KeyColor;

		KeyLight.shadowStrength = lightSet.ShadowStrength;
		KeyLight.shadowBias = lightSet.ShadowBias;

		Shader.SetGlobalColor (_FillColor, PrepareColor(lightSet.FillColor, lightSet.FillIntencity));

		Vector3 fillDir = lightSet.FillDirection * Vector3.back;

		Shader.SetGlobalVector (_FillDirection, new Vector4 (fillDir.x, fillDir.y, fillDir.z, 1));

		FillLight.light.color = lightSet.FillColor;
	}

	/// <summary>
	/// Scales the colour by intensity and then overwrites alpha with the intensity itself; for
	/// example (1, 0.5, 0, 1) at 0.5 becomes (0.5, 0.25, 0, 0.5).
	/// </summary>
	Color PrepareColor(Color color, float intencity){
		Color c =  color * intencity;
		c.a = intencity;
		return c;
	}

	/// <summary>
	/// Same scaling as PrepareColor, but the alpha channel carries the minimum fill rather than the
	/// intensity.
	/// </summary>
	Color PrepareAmbiantColor(Color color, float intencity,float minFill){
		Color c =  color * intencity;
		c.a = minFill;
		return c;
	}

	public DayTime GetTimeOfCurrentLightSet () {
		return LightCycle [currentLightSet].DayTime;
	}

	/// <summary>
	/// Zero is ignored; any other shift moves both clocks together so NormalizedDayTime stays in
	/// step with the set index.
	/// </summary>
	public void ScrollTime(float time){
		if (time == 0) {
			return;
		}

		currentTime += time;
		totalTime += time;
	}
}
