/*
 * Drives one animal's visible body. It randomizes per-bone scale factors, tints the materials and
 * blends them toward a darker underwater color while swimming, and swaps between a full model and
 * an LOD model for the zoom and overview modes. It also plays ambient sounds and animates growth.
 * Awake fills the bone-scale arrays before anything else runs, and Start then caches the
 * singletons, shader IDs and materials. The growth coroutines write boneScaling and then tell
 * every TransformScaleRandomizer child to UpdateScale; BoneScaleFor exposes the current values.
 * Removal runs a fade and then hands off to the linked AnimalObjectInstance.
 */
using UnityEngine;
using System.Collections;


public class AnimalGameObject : MonoBehaviour {

	/// <summary>
	/// Assigned by the AnimalObjectInstance constructor, which links the two objects both ways.
	/// </summary>
	public AnimalObjectInstance AnimalInstance;
	
	[HideInInspector]
	public AnimalBehaviour animalBehaviour;
	[HideInInspector]	
	public Movement Movement;
	private NatureController natureController;
	/// <summary>
	/// Rescaled by the Overall bone factor in ApplyBoneTarget, always from the original value kept
	/// in orgR, so repeated calls never compound.
	/// </summary>
	public float Radius;	
	[HideInInspector]
	public float CollisionRadius;
	public AnimalCategory AnimalCategory;

	public GameObject AnimalGO;
	public GameObject LODAnimalGO;
	public Bones Bones;
	public Bones LODBones;
	[HideInInspector]
	public Bones ActiveBones;
	
	public AnimalFade AnimalFade; 
	public Gradient AnimalTintColor;
	public SkinnedMeshRenderer AnimalRender;
	public SkinnedMeshRenderer LODAnimalRender;
	[HideInInspector]
	public SkinnedMeshRenderer ActiveMeshRenderer;
	private bool destroyed = false;

	public float OverViewScale;
	public float ZoomViewScale;
	
	[PercentRange(0,1)]
	public float Incandescent;
	[PercentRange(0,1)]
	public float PolarIncandescent;
	public Texture2D PolarTexture;
	
	[PercentRange(0,1)]
	public float VariantIncandescent;
	public Texture2D VariantTexture;
	
	/// <summary>
	/// Growth multipliers for the Teenager state; the Kid values below apply to Kid, and Adult uses
	/// none.
	/// </summary>
	public float TeenageOverall = 0.9f;
	public float TeenageHead = 1;
	public float TeenageLegs = 1;
	public float TeenageEars = 0.8f;
	public float TeenageTail = 0.6f;
	public float TeenageNeck = 1;
	
	public float KidOverall = 0.7f;
	public float KidHead = 1.1f;
	public float KidLegs = 1;
	public float KidEars = 0.7f;
	public float KidTail = 0.5f;
	public float KidNeck = 1.05f;
	
	
	/// <summary>
	/// Each range gives the min and max of the random base factor that Awake draws once per bone
	/// group.
	/// </summary>
	public Vector2 HeadScaleRange;
	public Vector2 TailScaleRange;
	public Vector2 OverallScaleRange;
	public Vector2 LegsScaleRange;
	public Vector2 NeckScaleRange;
	public Vector2 EarScaleRange;
	
	/// <summary>
	/// Both arrays are indexed by (int)TransformType: boneScaling is the live value,
	/// boneTargetScaling the value for the current growth state.
	/// </summary>
	protected float[] boneScaling;
	protected float[] boneTargetScaling;
		
	public AnimalAudioHub AnimalAudioHub;
	[HideInInspector]
	public AudioHub audioHub;
	
	[HideInInspector]
	public SimplyAudio simplyAudio;
	private float minAmbinenceSoundTime = 3;
	private float maxAmbinenceSoundTime = 6;
	private float ambienceSoundTimer;
	private float lastTimePlayedTargetSound;
	
	public GrowthState Growth;
	
	private float orgR;
	/// <summary>
	/// Snapshot of boneScaling taken when a growth tween starts, used as the tween's starting
	/// point.
	/// </summary>
	private float[] beginScaling;
	private TransformScaleRandomizer[] tsrList;
	
	private float[] baseRandomd;
	
	private int _Color;
	private int _Incandescent;
	
	private Color finalColor;
	private Color underwaterColor;
	/// <summary>
	/// Runs from 0 (dry tint) to 1 (underwater tint).
	/// </summary>
	private float colorBlend;

	[HideInInspector]
	public bool AnimateFx = true;
	private CameraController cameraController;
	
	private bool started;
	void Awake()
	{
		// Casts 0 or 1 with equal odds, so a new animal starts in the GrowthState with value 0 or
		// the one with value 1.
		Growth = (GrowthState)(Random.Range(0f,1f) < 0.5 ? 0 : 1);
		// Indexing by (int)type requires TransformType values to run from 0 to n-1 without gaps.
		boneScaling = new float[System.Enum.GetValues(typeof(TransformType)).Length];
		boneTargetScaling = new float[System.Enum.GetValues(typeof(TransformType)).Length];
		beginScaling = new float[System.Enum.GetValues(typeof(TransformType)).Length];
		baseRandomd = new float[System.Enum.GetValues(typeof(TransformType)).Length];
		
		// Starts on the LOD bones; Start moves it to the full model's bones in the zoom view.
		ActiveBones = LODBones;
		orgR = Radius;
		
		foreach (TransformType type in System.Enum.GetValues(typeof(TransformType)))
		{
			int id = (int)type;
			switch (type)
			{
			case TransformType.Ears:
				baseRandomd[id] = Random.Range(EarScaleRange.x,EarScaleRange.y);
				break;
			case TransformType.Head:
				baseRandomd[id] = Random.Range(HeadScaleRange.x,HeadScaleRange.y);
				break;
			case TransformType.Overall:
				baseRandomd[id] = Random.Range(OverallScaleRange.x,OverallScaleRange.y);
				break;
			case TransformType.Legs:
				baseRandomd[id] = Random.Range(LegsScaleRange.x, LegsScaleRange.y);
				break;
			case TransformType.Neck:
				baseRandomd[id] = Random.Range(NeckScaleRange.x, NeckScaleRange.y);
				break;
			case TransformType.Tail:
				baseRandomd[id] = Random.Range(TailScaleRange.x, TailScaleRange.y);
				break;
			}
		}
	
		// Targets are copied straight into boneScaling below, so the animal appears at its final
		// size with no tween.
		ApplyBoneTarget();

		for (int i = 0; i< boneTargetScaling.Length; i++)
		{
			boneScaling[i] = boneTargetScaling[i];
		}
	}
	void Update()
	{
		// Effects run only in zoom view and, below, only if the mesh bounds pass the main camera's
		// cull test.
		AnimateFx = natureController.ViewMode == NatureViewMode.ZoomView;			
		if (AnimateFx) {
			Bounds b = ActiveMeshRenderer.bounds;
			AnimateFx = cameraController.MainCullableCamera.CullTestBounds(ref b);
		}		
		
		// Example: with TimeSwiming at 2 the target clamps to 1 and the blend rises at 5 per
		// second, reaching it in 0.2 s; returning to 0 moves at only 0.5 per second and takes 2 s.
		var blendTarget = Mathf.Clamp01(animalBehaviour.TimeSwiming);
		colorBlend = Mathf.MoveTowards(colorBlend, blendTarget, Time.deltaTime * (blendTarget == 0 ? 0.5f : 5));
		
		var color = Color.Lerp(finalColor, underwaterColor, Mathf.SmoothStep(0, 1, colorBlend));
		
		// Colors are written only while the blend is strictly between 0 and 1; at rest the
		// materials keep whatever color was last written.
		if (colorBlend != 0 && colorBlend != 1)
		{
			AnimalRender.material.SetColor(_Color, color);
			LODAnimalRender.material.SetColor(_Color, color);
		}
	}
	
	void ApplyBoneTarget()
	{
		bool isKid = Growth == GrowthState.Kid;
		
		foreach (TransformType type in System.Enum.GetValues(typeof(TransformType)))
		{
			int id = (int)type;
			// Any TransformType without a case keeps g = 1 and an unchanged target.
			var g = 1f;
			switch (type)
			{
			case TransformType.Ears:
				g = isKid ? KidEars : TeenageEars;
				boneTargetScaling[id] = baseRandomd[id];
				break;
			case TransformType.Head:
				g = isKid ? KidHead : TeenageHead;
				boneTargetScaling[id] = baseRandomd[id];
				break;
			case TransformType.Overall:
				g = isKid ? KidOverall : TeenageOverall;
				boneTargetScaling[id] = baseRandomd[id];
				// Radius uses the base factor before the growth multiplier is applied on the line
				// below.
				Radius = orgR * boneTargetScaling[id];				
				break;
			case TransformType.Legs:
				g = isKid ? KidLegs : TeenageLegs;
				boneTargetScaling[id] = baseRandomd[id];
				break;		
			case TransformType.Neck:
				g = isKid ? KidNeck : TeenageNeck;
				boneTargetScaling[id] = baseRandomd[id];				
				break;
			case TransformType.Tail:
				g = isKid ? KidTail : TeenageTail;
				boneTargetScaling[id] = baseRandomd[id];
				break;
			}
			// Example: a Kid with an Ears base of 1.2 gets 1.2 * 0.7 = 0.84; an Adult keeps 1.2.
			boneTargetScaling[id] *= Growth == GrowthState.Adult ? 1 : g;
		}
	}
	
	void Start () {		
		// MakePolar and MakeVariant call Start early; the guard stops Unity's own Start call from
		// scaling the models twice or overwriting their texture and incandescence.
		if (started)
		{
			return;
		}
		started = true;
		
		animalBehaviour = GetComponent< AnimalBehaviour >();
		natureController = NatureController.Instance;
		Movement = GetComponent< Movement >();
		audioHub = AudioHub.Instance;
		simplyAudio = SimplyAudio.Instance;
		cameraController = CameraController.Instance;
		
		// Multiplies the existing scale, which is why Start must not run twice.
		AnimalGO.transform.localScale = AnimalGO.transform.localScale * ZoomViewScale;
		LODAnimalGO.transform.localScale = LODAnimalGO.transform.localScale * OverViewScale;

		finalColor = AnimalTintColor.Evaluate(UnityEngine.Random.Range(0f,1f));
		// Example: a 0.5 darkening turns (1, 0.8, 0.6) into (0.5, 0.4, 0.3); the alpha is then
		// fixed at 0.5.
		underwaterColor = Darker(finalColor, Random.Range(0.4f,0.5f));
		underwaterColor.a = 0.5f;
		
		_Color = Shader.PropertyToID("_Color");
		_Incandescent = Shader.PropertyToID("_Incandescent");
		
		AnimalRender.material.SetFloat(_Incandescent, Incandescent);
		LODAnimalRender.material.SetFloat(_Incandescent, Incandescent);
		
		AnimalRender.material.SetColor(_Color, finalColor);
		LODAnimalRender.material.SetColor(_Color, finalColor);

		animalBehaviour.SwitchAnimationComponent(natureController.ViewMode == NatureViewMode.OverView);

		// In overview mode ActiveBones keeps the LODBones set in Awake.
		if (natureController.ViewMode == NatureViewMode.OverView)		
		{			
			AnimalGO.SetActive(false);
			LODAnimalGO.SetActive(true);
			ActiveMeshRenderer = LODAnimalRender;
		}
		else
		{		
			AnimalGO.SetActive(true);
			LODAnimalGO.SetActive(false);			
			ActiveMeshRenderer = AnimalRender;
			ActiveBones = Bones;
		}

		simplyAudio.PlayEffect(AnimalAudioHub.Appear, transform.position);
		
		AnimalFade.FadeIn(1f);
		
		ambienceSoundTimer = Random.Range(minAmbinenceSoundTime,maxAmbinenceSoundTime);
		
		// Passing true includes inactive children, so the hidden model's randomizers are updated
		// too.
		tsrList = GetComponentsInChildren<TransformScaleRandomizer>(true);
	}
	
	/// <summary>
	/// Uses Time.deltaTime, so it expects one call per frame. While the animal sleeps, the sleep
	/// sound repeats every 5 s instead of a random 3 to 6 s.
	/// </summary>
	public void UpdateAudio() {		
		ambienceSoundTimer -= Time.deltaTime;
		if (ambienceSoundTimer <= 0) {			
			if (!(animalBehaviour.IsSleeping)) {
				simplyAudio.PlayEffect(AnimalAudioHub.AmbientSounds, transform.position);
				ambienceSoundTimer = Random.Range(minAmbinenceSoundTime, maxAmbinenceSoundTime);
			} else {
				simplyAudio.PlayEffect(AudioHub.Instance.AnimalSleeping, transform.position);
				ambienceSoundTimer = 5;
			}
			
		}
	}
	
	public void GoDie()
	{
		animalBehaviour.GoDie();
	}
	
	public void ShowOverViewVersion()
	{
		animalBehaviour.SwitchAnimationComponent(natureController.ViewMode == NatureViewMode.OverView);
				
		AnimalGO.SetActive(false);
		LODAnimalGO.SetActive(true);
		ActiveMeshRenderer = LODAnimalRender;
		ActiveBones = LODBones;
	}
	
	public void ShowZoomViewVersion()
	{
		animalBehaviour.SwitchAnimationComponent(natureController.ViewMode == NatureViewMode.OverView);
		
		AnimalGO.SetActive(true);
		LODAnimalGO.SetActive(false);		
		ActiveMeshRenderer = AnimalRender;
		ActiveBones	= Bones;
	}

	internal void EmigrateTo (Vector2 pos, float emigrationRadius)
	{
		animalBehaviour.EmigrateTo(pos, emigrationRadius);
	}
	
	public float BoneScaleFor(TransformType type)
	{
		return boneScaling[(int)type];
	}
	
	public void RemoveMe()
	{
		// The flag makes repeated calls start only one fade.
		if (destroyed)
			return;
		destroyed = true;
		StartCoroutine(AnimateFadeAndDestroy(0.5f));		
	}
	
	private IEnumerator AnimateFadeAndDestroy(float time)
	{
		AnimalFade.FadeOut(time);
		yield return new WaitForSeconds(time);
		// Runs after the fade; AnimalObjectInstance.RemoveMe passes removal on to
		// AnimalController.
		AnimalInstance.RemoveMe();
	}
	
	public void Targeted()
	{		
		
		// Throttles the targeted sound to at most one play per second.
		if (!(animalBehaviour.IsSleeping) && Time.time > lastTimePlayedTargetSound + 1f) { 
			simplyAudio.PlayEffect(AnimalAudioHub.Appear, transform.position);
			 lastTimePlayedTargetSound = Time.time; 
		}
	}

	public void Grow()
	{
		// Steps Kid to Teenager to Adult. Calling it on an Adult plays a one-off pulse instead.
		if (Growth != GrowthState.Adult)
		{
			if (Growth == GrowthState.Teenager)
			{
				Growth = GrowthState.Adult;
			}
			else if (Growth == GrowthState.Kid)
			{
				Growth = GrowthState.Teenager;
			}			
			simplyAudio.PlayEffect(AudioHub.Instance.AnimalGrow);
			// Targets must be recomputed for the new state before GrowTween snapshots its start
			// values.
			ApplyBoneTarget();			
			StartCoroutine(GrowTween());
		}
		else
		{	
			simplyAudio.PlayEffect(AudioHub.Instance.AnimalFullGrow);
			StartCoroutine(FullGrowTween());
		}
		
		
	}
	
	IEnumerator FullGrowTween()
	{
		var t = 0f;
		float d = AnimalController.Instance.FullGrowDuration;
		for (int i = 0; i < boneTargetScaling.Length; i++)
		{
			beginScaling[i] = boneScaling[i];
		}
		while (t <= d)
		{
			t += Time.deltaTime;
			var p = AnimalController.Instance.FullGrowCurve.Evaluate(t/d);
			for (int i = 0; i < boneTargetScaling.Length; i++)
			{
				// Adds 0.1 times the curve value to every bone on top of its starting scale.
				boneScaling[i] = beginScaling[i] + 0.1f * p;
			}
			foreach (TransformScaleRandomizer tsr in tsrList)
			{
				tsr.UpdateScale();
			}
			yield return new WaitForEndOfFrame();
		}
		// Snaps back to the targets, so the pulse ends at the normal size whatever the curve's
		// last value is.
		for (int i = 0; i < boneTargetScaling.Length; i++)
		{
			boneScaling[i] = boneTargetScaling[i];
		}
		
		foreach (TransformScaleRandomizer tsr in tsrList)
		{
			tsr.UpdateScale();
		}
		
	}
	
	IEnumerator GrowTween()
	{
		var t = 0f;
		float d = AnimalController.Instance.GrowDuration;
		for (int i = 0; i < boneTargetScaling.Length; i++)
		{
			beginScaling[i] = boneScaling[i];
		}
		while (t <= d)
		{			
			// Fires one glow per frame at a random offset around the animal, using
			// Vec2.RandomRangeDonut with Radius * 0.75 and 0.
			Vector2 pos = Vec2.RandomRangeDonut(Radius * 0.75f, 0);
			Vector3 animalPos = animalBehaviour.trans.position;
			AnimalGlow.Instance.Fire(new Vector3(animalPos.x + pos.x,animalPos.y, animalPos.z + pos.y));				
			
			t += Time.deltaTime;
			var p = AnimalController.Instance.GrowCurve.Evaluate(t/d);
			for (int i = 0; i < boneTargetScaling.Length; i++)
			{
				// Linear interpolation from start to target, shaped by GrowCurve. For example, p =
				// 0.5 from 0.7 to 0.9 gives 0.8.
				boneScaling[i] = beginScaling[i] + (boneTargetScaling[i] - beginScaling[i]) * p;
			}
		
			foreach (TransformScaleRandomizer tsr in tsrList)
			{
				tsr.UpdateScale();
			}
			yield return new WaitForEndOfFrame();
		}
		// The loop can end with t slightly past d, so the exact targets are written afterwards.
		for (int i = 0; i < boneTargetScaling.Length; i++)
		{
			boneScaling[i] = boneTargetScaling[i];
		}
		foreach (TransformScaleRandomizer tsr in tsrList)
		{
			tsr.UpdateScale();
		}
	}
	
	public void MakePolar()
	{
		if (PolarTexture == null)
		{
			return;
		}
		// Ensures the shader IDs and base material values exist before they are overridden.
		Start();
		AnimalRender.material.SetFloat(_Incandescent, PolarIncandescent);
		LODAnimalRender.material.SetFloat(_Incandescent, PolarIncandescent);
		
		AnimalRender.material.mainTexture = PolarTexture;
		LODAnimalRender.material.mainTexture = PolarTexture;
	}
	
	private Color Darker(Color c, float percent)
	{
		// Blends toward black; a percent of 0.4 keeps 60% of each channel.
		return Color.Lerp(c, Color.black, percent);
	}
	
	public void MakeVariant()
	{
		if (VariantTexture == null)
		{
			return;
		}
		Start();
		AnimalRender.material.SetFloat(_Incandescent, VariantIncandescent);
		LODAnimalRender.material.SetFloat(_Incandescent, VariantIncandescent);
		
		AnimalRender.material.mainTexture = VariantTexture;
		LODAnimalRender.material.mainTexture = VariantTexture;
	}
	
	void OnDestroy()
	{
	}
}
