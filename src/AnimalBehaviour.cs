/*
 * Runs one animal's state machine and blends its skeletal animations. Start caches references and
 * clip names and builds one behaviour object per state through SetBehaviours, then enters IDLE.
 * Assigning the state property goes through SwitchState. It resets the per-state counters, parks
 * the outgoing behaviour in endingBehaviours if its End returns false, and starts the incoming
 * one. Each frame, Update tracks time spent outside the home biosphere, runs the current
 * behaviour, finishes ending ones, and mixes idle, walk and run weights from smoothed speed.
 * LateUpdate sums movement to flag the animal as stuck, and PlayAnimation overlays a one-shot clip
 * whose fade-in takes weight away from locomotion.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AnimalBehaviour : MonoBehaviour {

	public enum AnimationState {
		NONE,
		MOVE,
		IDLE,
		LOOK,
		DIE,
		EMIGRATE,
		SLEEP,
		OTHER
	}

	public AnimationState state {
		get { return _state; }
		set { SwitchState(value); }
	}

	public bool IgnoreNeighbours { get { return state == AnimationState.DIE || state == AnimationState.EMIGRATE || state == AnimationState.SLEEP; } }

	public bool waitForWakeUp {
		get {
			// True when a wake-up clip exists and either that clip is the active one-shot or the
			// animal is still in SLEEP; SwitchState uses it to make the die and emigrate
			// behaviours wait for waking.
			return wakeUpAnimation != null && (activeAnimationName == wakeUpAnimation.name || state == AnimationState.SLEEP);
		}
	}

	public bool IsSleepingTime {
		get {            
			// The current day time must be in the SleepTimes mask and the normalized time must
			// pass this animal's own sleepOffset, a random value from 0 to 0.8 set in Start, so
			// animals sharing a mask fall asleep at different moments.
			return EnumMaskAttribute.EnumInMaskedAttribute((int)lightController.DayTime, SleepTimes) && lightController.NormalizedTime > sleepOffset;
		}
	}

	public bool IsSleeping { get { return state == AnimationState.SLEEP && sleepingBehaviour.IsSleeping; } }

	[HideInInspector]
	public float TimeSwiming;

	public float OutsideHomeProbability = 0.3f;
	public float MovementPeriod = 1f;
	public float StuckMovement = 0.2f;

	[HideInInspector]
	public float sleepCheckPeriod = 0.5f;

	public Movement movement;

	public Animation AnimationComponent;
	public Animation LODAnimationComponent;

	public AnimationClip runAnimation;
	protected string runAnimationName;
	public AnimationClip idleAnimation;
	protected string originalIdleAnimationName;
	[HideInInspector]
	public string idleAnimationName;
	public AnimationClip lookAroundAnimation;
	public AnimationClip sleepAnimation;
	public AnimationClip goToSleepAnimation;
	public AnimationClip wakeUpAnimation;
	protected string sleepAnimationName;
	[HideInInspector]
	public string lookAroundAnimationName;
	public AnimationClip walkAnimation;
	protected string walkAnimationName;

	protected float speedAnimation;

	[HideInInspector]
	public float currentAnimationBlend;
	protected float fadeAnimationTime;
	protected float animationDuration;

	[HideInInspector]
	public float runBlend;
	[HideInInspector]
	public float walkBlend;
	[HideInInspector]
	public float idleBlend;
	[HideInInspector]
	public float swimingBlend;
	[HideInInspector]
	public float moveBlend;
	protected bool animatingBlendSwim;

	[HideInInspector]
	public Animation activeAnimation;
	[HideInInspector]
	public string activeAnimationName;

	[HideInInspector]
	public Transform trans;
	[HideInInspector]
	public AnimalGameObject animalGameObject;
	[HideInInspector]
	public NatureController natureController;
	[HideInInspector]
	public AnimalObjectInstance animalInstance;
	[HideInInspector]
	public AnimalController animalController;
	protected LightController lightController;

	protected AnimationState _state = AnimationState.NONE;
	protected List<BehaviourBase> endingBehaviours = new List<BehaviourBase>();
	protected BehaviourBase animalBehaviour;

	[HideInInspector]
	public float timeInState;
	protected bool waitForAnimation;    

	public float MaxTimeOutHome;
	public float MaxOutHomeDistance;
	private float timeOutsideHome;
	protected float distanceToBiosphere;

	protected float movementInState;
	[HideInInspector]
	public float movementInInterval;
	protected float movementTimer;
	[HideInInspector]
	public bool stuck;

	[HideInInspector]
	public float maxIdleTime;
	[HideInInspector]    
	public float maxTimeInState;

	private float depth;

	[HideInInspector]
	public float animalRadius;
	[HideInInspector]
	public float animalCollisionRadius;

	[EnumMask(typeof(AnimalCategory))]
	public int FleeFromAnimalCategories;
	[EnumMask(typeof(AnimalCategory))]
	public int ChaseAnimalCategories;
	[EnumMask(typeof(AnimalCategory))]
	public int FlockAnimalCategories;        

	[EnumMask(typeof(FoodCategory))]
	public int DislikedFood;
	[EnumMask(typeof(FoodCategory))]
	public int LovedFood;

	[HideInInspector]
	public int numberTimesAteFavouriteFood;

	[HideInInspector]
	public FoodGameObject foodTarget;
    [HideInInspector]
	public FoodGameObject candidateFood;
	[HideInInspector]
	public FoodGameObject lastEatenFood;

	[EnumMask(typeof(DayTime))]
	public int SleepTimes;
	protected float sleepCheckTimer;
	protected float sleepOffset;

	protected AnimalEmigrateBehaviour emigrateBehaviour;
	protected AnimalIdleBehaviour idleBehaviour;
	protected AnimalLookAroundBehaviour lookAroundBehaviour;
	protected AnimalMoveBehaviour moveBehaviour;
	protected AnimalDieBehaviour dieBehaviour;

	protected BehaviourBase emptyBehaviour;
	protected SleepingBehaviour sleepingBehaviour;

	protected void Start () {
		trans = transform;
		// timeInState starts at a random point inside the idle window, which staggers animals
		// spawned in the same frame instead of switching them together.
		maxIdleTime = Random.Range (3, 5f);
		timeInState = Random.Range (0f, maxIdleTime);
		maxTimeInState = Random.Range (10f, 20f);

		animalGameObject = GetComponent<AnimalGameObject>();
		natureController = NatureController.Instance;
		animalInstance = animalGameObject.AnimalInstance;
		animalController = AnimalController.Instance;
		lightController = LightController.Instance;

		animalRadius = animalGameObject.Radius;
		animalCollisionRadius = animalGameObject.CollisionRadius;

		// The overview plays the LOD rig; every other mode plays the full one.
		activeAnimation = natureController.ViewMode == NatureViewMode.OverView?LODAnimationComponent:AnimationComponent;

		// The walk, run, idle and look-around clips must be assigned or these lines throw; only
		// the sleep clip is optional.
		walkAnimationName = walkAnimation.name;
		runAnimationName = runAnimation.name;
		idleAnimationName = idleAnimation.name;
		originalIdleAnimationName = idleAnimationName;
		lookAroundAnimationName = lookAroundAnimation.name;
		if (sleepAnimation) {
			sleepAnimationName = sleepAnimation.name;
		}

		// Behaviours must exist before the state assignment below, because SwitchState picks one
		// of them and calls its Start.
		SetBehaviours ();		

		state = AnimationState.IDLE;

		sleepCheckTimer = sleepCheckPeriod;
		sleepOffset = Random.Range(0, 0.8f);
	}

	/// <summary>
	/// Creates one behaviour per state, each bound to this component; subclasses override it to
	/// install their own before Start sets the first state.
	/// </summary>
	protected virtual void SetBehaviours() {
		emigrateBehaviour = new AnimalEmigrateBehaviour(this);
		idleBehaviour = new AnimalIdleBehaviour (this);
		lookAroundBehaviour = new AnimalLookAroundBehaviour (this);
		moveBehaviour = new AnimalMoveBehaviour (this);
		dieBehaviour = new AnimalDieBehaviour (this);
		emptyBehaviour = new BehaviourBase (this);
		sleepingBehaviour = new SleepingBehaviour (this);
	}

	protected virtual void DestroyBehaviours() {
		emigrateBehaviour.Destroy ();
		idleBehaviour.Destroy ();
		lookAroundBehaviour.Destroy ();
		moveBehaviour.Destroy ();
		dieBehaviour.Destroy ();
		sleepingBehaviour.Destroy ();
		endingBehaviours.Clear ();
	}

	protected void Update () {
		timeInState += Time.deltaTime;

		BioSphere bioSphere = animalInstance.BioSphere as BioSphere;

		if (bioSphere != null) {
			distanceToBiosphere = Vector2.Distance(trans.position.XZ(), bioSphere.Position);
			// Hysteresis: the counter grows only beyond the radius and shrinks only inside 60% of
			// it. With radius 10, distance 12 adds time, 8 leaves it unchanged and 5 subtracts.
			// Nothing clamps it at zero, so a long stay near the centre drives it negative.
			if (distanceToBiosphere > bioSphere.Radius) {
				timeOutsideHome += Time.deltaTime;
			} else if (distanceToBiosphere < bioSphere.Radius * 0.6f) {
				timeOutsideHome -= Time.deltaTime;
			}
			Debug.DrawLine (bioSphere.Position.XYZ() + Vector3.up * 2, trans.position + Vector3.up * 2, Color.blue);
		}else {
			timeOutsideHome = 0;
		}
  
		// animalBehaviour is always set by this point because Start switches to IDLE before the
		// first frame.
		animalBehaviour.Update ();
		if(endingBehaviours.Count > 0) {
			// Finished behaviours are gathered first and removed afterwards, since removing from
			// endingBehaviours inside its own foreach would invalidate the enumerator.
			List<BehaviourBase> removeBehaviours = new List<BehaviourBase>();
			foreach (BehaviourBase behaviour in endingBehaviours) {
				if (behaviour.EndUpdate ()) {
					removeBehaviours.Add (behaviour);
				}
			}
			removeBehaviours.ForEach(delegate(BehaviourBase behaviour) {
				endingBehaviours.Remove (behaviour);
			});
		}
		AnimationUpdate ();
	}

	protected void LateUpdate () {
		// Every MovementPeriod seconds, stuck becomes true if the distance moved in that window is
		// below StuckMovement, and the window restarts. With the defaults, moving 0.15 in one
		// second sets stuck, while moving 0.25 clears it.
		movementInState += movement.movement;
		movementInInterval += movement.movement;
		movementTimer += Time.deltaTime;
		if (movementTimer > MovementPeriod) {
			stuck = movementInInterval < StuckMovement;
			movementTimer = 0f;
			movementInInterval = 0f;
		}
		animalBehaviour.LateUpdate ();
	}

	public void GoDie() {
		state = AnimationState.DIE;
	}

	internal virtual void EmigrateTo(Vector2 pos, float emigrationRadius) {
		// The target is set before the state change so the emigrate behaviour's Start already sees
		// it.
		emigrateBehaviour.Init (pos, emigrationRadius);
		state = AnimationState.EMIGRATE;
	}

	public virtual void BehaviourChangerUpdate() {
	}

	public virtual void OnCollision(CollisionRefObject col) {
		AnimalObjectInstance animal = col as AnimalObjectInstance;
		// Only a collision with an animal that is standing still, while no food is targeted, makes
		// this animal walk to a nearby point picked around its own position.
		if (animal != null && animal.animalGameObject != null && animal.animalGameObject.Movement != null
			&& animal.animalGameObject.Movement.RealVelocityMagnitude == 0f && foodTarget == null) {            
			movement.WalkTo (GetPositionInRange (1.5f, 0.5f, false)); 			
		}		
	}

	public virtual void OnFleeFrom (Vector3 position, float radius = 2f) {
		movement.DoFleeFrom (position);
	}

	public virtual void OnForcedFleeFrom (Vector3 position, float radius = 2f) {
		movement.DoFleeFrom (position);
	}

    public virtual void OnBreathIn()
    {
		sleepingBehaviour.BreathIn ();
    }

    public virtual void OnBreathOut()
    {
        sleepingBehaviour.BreathOut();
    }

	/// <summary>
	/// Returns true when it has just switched to EMIGRATE or DIE, so the caller should drop its own
	/// next decision. Emigration checks come first; without a biosphere, a pending emigration falls
	/// back to dying, and with one it targets half the home radius around its centre.
	/// </summary>
	public bool PendingMovement() {
		if (emigrateBehaviour.Pending ()) {
			BioSphere bioSphere = animalInstance.BioSphere as BioSphere;
			if (bioSphere != null) {
				EmigrateTo (bioSphere.Position, bioSphere.Radius * 0.5f);
			} else {
				GoDie ();
			}
			return true;
		} else if (dieBehaviour.Pending ()) {
			GoDie ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Chooses a centre and radius, samples a donut between range and rad minus range, and snaps
	/// the result with PosSafe using five collision radii of clearance. Without a biosphere the
	/// centre is the animal and rad is 30. Otherwise the biosphere is the centre when the animal
	/// has stayed out longer than MaxTimeOutHome or a random draw exceeds OutsideHomeProbability
	/// (70% of draws at 0.3). In the remaining case the animal is the centre and the leash is what
	/// remains: radius 10, MaxOutHomeDistance 1.5 and distance 12 give rad 3.
	/// </summary>
	public virtual Vector3 GetPositionInRange(float range, float minDist, bool fromBiosphere = true) {
		Vector3 from = trans.position;
		float rad = 30f;
		BioSphere bioSphere = animalInstance.BioSphere as BioSphere;

		if (bioSphere != null) {
			if (fromBiosphere) {
				if (timeOutsideHome > MaxTimeOutHome || Random.Range (0f, 1f) > OutsideHomeProbability) {
					from = bioSphere.Position.XYZ ();
					rad = bioSphere.Radius;
				} else {
					from = trans.position;
					rad = MaxOutHomeDistance * bioSphere.Radius - distanceToBiosphere;
				}
			} else {
				from = trans.position;
				rad = MaxOutHomeDistance * bioSphere.Radius - distanceToBiosphere;
			}
		}

		return natureController.PosSafe(from + Vec3.RandomRangeDonut (range, rad - range), animalCollisionRadius * 5);
	}

	protected virtual void SwitchState (AnimationState state) {

		// Assigning the current state again does nothing, except for SLEEP, which restarts the
		// sleeping behaviour each time.
		if (_state != state || (_state == AnimationState.SLEEP && _state == state)) {
			timeInState = 0;
			movementInState = 0;
			movementTimer = 0;
			movementInInterval = 0;

			// An outgoing behaviour that cannot stop at once keeps receiving EndUpdate from Update
			// until it returns true.
			if(animalBehaviour != null && !animalBehaviour.End()) {
				endingBehaviours.Add (animalBehaviour);
			}

			// States without a case, such as OTHER, keep the previous behaviour object, but the
			// new state is still recorded and that object is restarted below.
			switch (state) {
			case AnimationState.IDLE:
				animalBehaviour = idleBehaviour;
				break;
			case AnimationState.LOOK:
				animalBehaviour = lookAroundBehaviour;
				break;
			case AnimationState.MOVE:
				animalBehaviour = moveBehaviour;
				break;
			case AnimationState.DIE:
				if (waitForWakeUp) {
					dieBehaviour.WaitForWakeUp ();
				}
                animalBehaviour = dieBehaviour;
				break;
			case AnimationState.EMIGRATE:
				// Leaving DIE for EMIGRATE cancels the dying process.
				if (_state == AnimationState.DIE) {
					dieBehaviour.StopDying ();
				}
				if (waitForWakeUp) {
					emigrateBehaviour.WaitForWakeUp ();
				}
                animalBehaviour = emigrateBehaviour;				
				break;
			case AnimationState.SLEEP:
				animalBehaviour = sleepingBehaviour;
				break;
			case AnimationState.NONE:
				animalBehaviour = emptyBehaviour;
				break;
			}
			_state = state;
			if (animalBehaviour != null) {
				animalBehaviour.Start ();
				// Removing it here stops a behaviour that is re-entered before finishing its end
				// from being updated twice per frame.
				endingBehaviours.Remove (animalBehaviour);
			}
		}
	}  

	protected virtual void AnimationUpdate () {		
		if (waitForAnimation && activeAnimationName != null) {
			// During a one-shot, its weight rises from 0 to 1 over the fade length; with fade 0.1
			// and clip time 0.05 the value is 0.5. Lerp clamps it at 1 once the fade is over.
			// Without a one-shot it decays at 10 per second, reaching zero from full in 0.1 s.
			currentAnimationBlend = Mathf.Lerp (0f, 1f, activeAnimation [activeAnimationName].time / fadeAnimationTime);
		
			if (!activeAnimation.IsPlaying (activeAnimationName)) {
				waitForAnimation = false;
			}
		} else {
			currentAnimationBlend = Mathf.MoveTowards (currentAnimationBlend, 0f, Time.deltaTime * 10f);
		}

		speedAnimation = Mathf.MoveTowards (speedAnimation, movement.RealVelocityMagnitude, Time.deltaTime * 10f);
		var tempVelocity = speedAnimation;
		var tempWalkSpeed = movement.walkSpeed;
		var fadeSpeed = movement.walkSpeed * 1.1f / movement.runSpeed;
		var idleVelocity = 0.1f;

		var moveBlend = 1f - currentAnimationBlend;

		// Idle takes all of the locomotion share at speed 0 and none at 0.1 or faster. With
		// moveBlend 1 and speed 0.05, idle gets 0.5 and the other 0.5 is left for walk and run.
		var idleBlend = Mathf.Lerp (0f, moveBlend, 1f - tempVelocity / idleVelocity);
		var fadeBlend = moveBlend - idleBlend;

		// Walk keeps the whole remainder up to walkSpeed, then drops to zero over fadeSpeed, and
		// run gets what walk loses. With walk 1 and run 4, fadeSpeed is 0.275, so speed 1.1375
		// gives t 0.5 and an equal split.
		walkBlend = Mathf.Lerp (fadeBlend, 0f, (tempVelocity - tempWalkSpeed) / (fadeSpeed));
		runBlend = fadeBlend - walkBlend;

		activeAnimation.Blend (idleAnimationName, idleBlend);
		activeAnimation.Blend (walkAnimationName, walkBlend);
		// When walk and run share one clip, blending run as well would overwrite the walk weight
		// just set.
		if (walkAnimationName != runAnimationName) {
			activeAnimation.Blend (runAnimationName, runBlend);
		}		
		// Once the one-shot stops, its head-only swim mixing is undone and the name cleared, which
		// lets locomotion regain full weight.
		if (activeAnimationName != null && !activeAnimation.IsPlaying(activeAnimationName)) {
			if (animatingBlendSwim) {
				UnsetMixingTransforms ();
			}
			activeAnimationName = null;
		}
	}

	/// <summary>
	/// Sets the weight on both rigs so neither is out of step after SwitchAnimationComponent.
	/// </summary>
	public void SetAnimationBlend(string name, float blend) {
		LODAnimationComponent.Blend (name, blend);
		AnimationComponent.Blend (name, blend);
	}

	/// <summary>
	/// Moves the playing one-shot from the old rig to the new one, copying its speed and playback
	/// time, then stops the old rig. Swim mixing is removed from the old clip state first and
	/// reapplied on the new rig afterwards. Locomotion weights follow on the next AnimationUpdate.
	/// </summary>
	public void SwitchAnimationComponent(bool toLOD) {
		var ac = toLOD?LODAnimationComponent:AnimationComponent;
		var animatingSwim = animatingBlendSwim;

		if (activeAnimation != null && activeAnimationName != null && activeAnimationName != string.Empty) {
			if (animatingBlendSwim) {
				UnsetMixingTransforms ();
			}
			UnityEngine.AnimationState aState = activeAnimation [activeAnimationName];
			UnityEngine.AnimationState nAState = ac [activeAnimationName];
			nAState.speed = aState.speed;
			ac.Play (activeAnimationName);
			nAState.time = aState.time;
			activeAnimation.Stop ();
		}
		activeAnimation = ac;
		if (animatingSwim) {
			SetMixingTransforms ();
		}
	}

	public void PlayAnimationInWater(AnimationClip animation, float fadeLength = 0.1f, bool waitForAnimation = false, float duration = 0f) {
		PlayAnimation (animation, fadeLength, waitForAnimation, duration, true);
	}

	/// <summary>
	/// Limits the active one-shot to the head bones and their children on layer 2, so only the head
	/// animates over the swimming body. The top head bone is skipped when it is the same bone, and
	/// activeAnimationName must already be set.
	/// </summary>
	protected void SetMixingTransforms() {

		Bones animBones = animalGameObject.ActiveBones;
		UnityEngine.AnimationState animState = activeAnimation [activeAnimationName];
		if (animBones.HeadBone != null) {
			animState.AddMixingTransform (animBones.HeadBone, true);
		}
		if (animBones.TopHeadBone != null && animBones.HeadBone != animBones.TopHeadBone) {
			animState.AddMixingTransform (animBones.TopHeadBone, true);
		}
		animState.layer = 2;
		animatingBlendSwim = true;
	}

	/// <summary>
	/// Undoes SetMixingTransforms on the same clip state, so it must run before activeAnimationName
	/// changes.
	/// </summary>
	protected void UnsetMixingTransforms() {
		Bones animBones = animalGameObject.ActiveBones;
		UnityEngine.AnimationState animState = activeAnimation [activeAnimationName];
		if (animBones.HeadBone != null) {
			animState.RemoveMixingTransform (animBones.HeadBone);
		}
		if (animBones.TopHeadBone != null && animBones.TopHeadBone != animBones.HeadBone) {
			animState.RemoveMixingTransform (animBones.TopHeadBone);
		}
		animState.layer = 1;
		animatingBlendSwim = false;
	}

	/// <summary>
	/// Any swim mixing belongs to the previous clip's state, so it is cleared before the name
	/// changes. A head-only swim overlay is used only while swimingBlend is positive; in that case
	/// waitForAnimation is forced off so the body's locomotion weights are not faded out. A
	/// duration of 0 means the clip's own length, and a null clip stops the current one-shot.
	/// </summary>
	public void PlayAnimation(AnimationClip animation, float fadeLength = 0.1f, bool waitForAnimation = false, float duration = 0f, bool blendSwim = false) {
		if (animatingBlendSwim) {
			UnsetMixingTransforms ();
		}
		if (animation != null) {
			activeAnimationName = animation.name;
            
			if (blendSwim && swimingBlend > 0f) {
				SetMixingTransforms ();
				waitForAnimation = false;
			}

			activeAnimation.CrossFade (activeAnimationName, fadeLength);
			if (duration != 0) {
				animationDuration = duration;
			} else {
				animationDuration = activeAnimation [activeAnimationName].length;
			}
		} else if (activeAnimationName != null) {
			activeAnimation.Stop (activeAnimationName);
			activeAnimationName = null;
		}
		fadeAnimationTime = fadeLength;
		this.waitForAnimation = waitForAnimation;
	}

	public void OnDestroy() {
		DestroyBehaviours ();
	}
}
