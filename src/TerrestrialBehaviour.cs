/*
 * Drives a land animal through the TerrestrialState values, each bound to a sub-behaviour created
 * in SetBehaviours. BehaviourChangerUpdate picks the next state by priority: food first, then
 * fleeing, chasing, sleep and flocking. Every change passes through the terrestrialState setter
 * into SwitchTerrestrialState. LateUpdate tracks water contact and swaps the speed cap on entry
 * and exit. AnimationUpdate splits animation weight across action, swim, idle, walk and run by
 * speed, and non-adults show a thought bubble of their loved food when hungry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Scripting;

public class TerrestrialBehaviour : AnimalBehaviour
{
	public enum TerrestrialState
	{
		NONE,
		IDLE,
		WALK,
		RUN,
		EAT
	}

	public float RunAnimationSpeed = 1f;

	public float PlayProbability = 0.8f;

	public AnimationClip IdleSwimingAnimation;

	private string idleSwimingAnimationName;

	public AnimationClip SwimAnimation;

	protected string swimAnimationName;

	public AnimationClip EatHappyAnimation;

	public Vector2 EatHappyChewRange;

	public AnimationClip EatVeryHappyAnimation;

	public Vector2 EatVeryHappyChewRange;

	public AnimationClip EatSadAnimation;

	public float EatSadReactionTime;

	private float checkForFoodPeriod = 0.2f;

	private TerrestrialState _terrestrialState;

	public TerrestrialBaseBehaviour terrestrialBehaviour;

	protected bool _swiming;

	[HideInInspector]
	public float LastSwimTime;

	protected float previousSpeed;

	public Vector2 PlayPeriodRange;

	public Vector2 PlayDurationRange;

	public Vector2 ChaseDurationRange;

	public Vector2 ChasePeriodRange;

	public Vector2 EatPeriodRange;

	private float checkForFoodTime;

	protected float eatPeriod;

	[HideInInspector]
	public float eatTime;

	public Vector2 MovementDurationRange;

	public Vector2 MovementPeriodRange;

	protected TerrestrialMoveBehaviour terrestrialMoveBehaviour;

	protected TerrestrialLookAroundBehaviour terrestrialLookAroundBehaviour;

	protected TerrestrialRunBehaviour runBehaviour;

	protected TerrestrialWalkBehaviour walkBehaviour;

	protected TerrestrialEatingBehaviour eatingBehaviour;

	protected TerrestrialIdleBehaviour terrestrialIdleBehaviour;

	protected TerrestrialNoneBehaviour terrestrialNoneBehaviour;

	protected float lastThinkTime;

	protected bool lastBehaviourCanThink;

	private float speed;

	private Popup lastPopup;

	private bool Hungry;

	[HideInInspector]
	public bool WasHungry;

	public TerrestrialState terrestrialState
	{
		get
		{
			return _terrestrialState;
		}
		set
		{
			// Must run before the field is set, because SwitchTerrestrialState compares the new
			// value with the old _terrestrialState to decide whether to restart.
			SwitchTerrestrialState(value);
			_terrestrialState = value;
		}
	}

	public bool running
	{
		get
		{
			return movement.velocityMagnitude > 0.05f;
		}
	}

	public bool eating
	{
		get
		{
			TerrestrialEatingBehaviour terrestrialEatingBehaviour = terrestrialBehaviour as TerrestrialEatingBehaviour;
			return terrestrialEatingBehaviour != null && terrestrialEatingBehaviour.IsEating();
		}
	}

	public bool swiming
	{
		get
		{
			return _swiming;
		}
		private set
		{
			// Fires the start and stop hooks only on a real transition, so setting the same value
			// every frame does nothing extra.
			if (!_swiming && value)
			{
				OnStartSwiming();
			}
			else if (_swiming && !value)
			{
				OnStopSwiming();
			}
			_swiming = value;
		}
	}

	public bool lookingForFood
	{
		get
		{
			// True when the animal has no food locked in or is not yet eating it, and it is
			// asleep, eating or not stuck.
			return (foodTarget == null || terrestrialBehaviour != eatingBehaviour || (!eatingBehaviour.IsEating() && !foodTarget.IsDroped()) || foodTarget.Eater != this) && (animalBehaviour == sleepingBehaviour || animalBehaviour == eatingBehaviour || !stuck);
		}
	}

	private bool IgnoreNeighbours
	{
		get
		{
			if (terrestrialState != TerrestrialState.EAT)
			{
				return swiming;
			}
			return true;
		}
	}

	public void Start()
	{
		base.Start();
		LODAnimationComponent[runAnimation.name].speed = RunAnimationSpeed;
		AnimationComponent[runAnimation.name].speed = RunAnimationSpeed;
		swimAnimationName = SwimAnimation.name;
		if (IdleSwimingAnimation != null)
		{
			idleSwimingAnimationName = IdleSwimingAnimation.name;
		}
		terrestrialState = TerrestrialState.IDLE;
		eatTime = 0f;
		// Non-adults eat twice as often; with EatPeriodRange (10, 20), a juvenile waits 5–10
		// seconds instead of 10–20.
		eatPeriod = UnityEngine.Random.Range(EatPeriodRange.x, EatPeriodRange.y) * ((animalGameObject.Growth != GrowthState.Adult) ? 0.5f : 1f);
	}

	protected override void SetBehaviours()
	{
		base.SetBehaviours();
		// The base move and look-around behaviours are destroyed and replaced by terrestrial
		// versions; moveBehaviour and terrestrialMoveBehaviour then point to the same object.
		lookAroundBehaviour.Destroy();
		moveBehaviour.Destroy();
		lookAroundBehaviour = new TerrestrialLookAroundBehaviour(this);
		terrestrialMoveBehaviour = new TerrestrialMoveBehaviour(this);
		moveBehaviour = terrestrialMoveBehaviour;
		runBehaviour = new TerrestrialRunBehaviour(this);
		walkBehaviour = new TerrestrialWalkBehaviour(this);
		terrestrialIdleBehaviour = new TerrestrialIdleBehaviour(this);
		eatingBehaviour = new TerrestrialEatingBehaviour(this);
		terrestrialNoneBehaviour = new TerrestrialNoneBehaviour(this);
	}

	protected override void DestroyBehaviours()
	{
		base.DestroyBehaviours();
		lookAroundBehaviour.Destroy();
		moveBehaviour.Destroy();
		runBehaviour.Destroy();
		walkBehaviour.Destroy();
		terrestrialIdleBehaviour.Destroy();
		eatingBehaviour.Destroy();
		terrestrialNoneBehaviour.Destroy();
	}

	public void Update()
	{
		base.Update();
		// Eat and idle set the animation state to NONE, so only those two sub-behaviours are
		// ticked here; run and walk leave it at MOVE.
		if (state == AnimationState.NONE)
		{
			terrestrialBehaviour.Update();
		}
		if (foodTarget != null)
		{
			Debug.DrawLine(trans.position + Vector3.up * 3f, foodTarget.transform.position, Color.white);
		}
		if (candidateFood != null)
		{
			Debug.DrawLine(trans.position + Vector3.up * 3f, candidateFood.transform.position, Color.gray);
		}
		UpdateThought();
		if (state == AnimationState.MOVE && terrestrialState == TerrestrialState.NONE)
		{
			terrestrialState = TerrestrialState.IDLE;
		}
		if (animalGameObject.AnimateFx)
		{
			float timeSinceSwim = Time.time - LastSwimTime;
			// Drips fall only in the window from 1 to 5 seconds after leaving water, since
			// LastSwimTime is refreshed every frame while swimming.
			if (timeSinceSwim > 1f && timeSinceSwim < 5f)
			{
				Transform randomDrippleTransform = animalGameObject.ActiveBones.GetRandomDrippleTransform();
				if (randomDrippleTransform != null)
				{
					WaterDripleBubbles.Instance.Fire(randomDrippleTransform.position);
				}
			}
		}
	}

	public void LateUpdate()
	{
		base.LateUpdate();
		// The animal counts as swimming whenever its depth is at or below the water level.
		swiming = movement.depth <= movement.waterLevel;
		if (swiming)
		{
			LastSwimTime = Time.time;
			TimeSwiming += Time.deltaTime;
			SwimUpdate();
		}
	}

	protected virtual void OnStartSwiming()
	{
		TimeSwiming = 0f;
		SimplyAudio.Instance.PlayEffect(AudioHub.Instance.AnimalSplash, movement.position);
		// Saves the land speed only when it differs from the swim speed, so an earlier saved value
		// survives if MaxSpeed already equals SwimSpeed.
		if (movement.MaxSpeed != movement.SwimSpeed)
		{
			previousSpeed = movement.MaxSpeed;
			movement.MaxSpeed = movement.SwimSpeed;
		}
	}

	protected virtual void SwimUpdate()
	{
		// An idle animal in water is sent walking to a nearby point, or to its food target through
		// the override below, so it does not stand still while swimming.
		if (state == AnimationState.IDLE || state == AnimationState.LOOK || terrestrialState == TerrestrialState.IDLE)
		{
			movement.WalkTo(GetPositionInRange(5f, 2f));
			terrestrialState = TerrestrialState.WALK;
		}
		if (animalGameObject.AnimateFx)
		{
			WaterBackTrail.Instance.Fire(movement.position - movement.forward * animalGameObject.Radius);
		}
	}

	protected void OnStopSwiming()
	{
		movement.MaxSpeed = previousSpeed;
		TimeSwiming = 0f;
	}

	public bool UpdateFoodTarget()
	{
		// Food is scanned at most every 0.2 seconds. The eat timer keeps counting and is not reset
		// here, so once past eatPeriod GoEat is tried every frame.
		checkForFoodTime += Time.deltaTime;
		if (checkForFoodTime > checkForFoodPeriod)
		{
			CheckForFood();
			checkForFoodTime = 0f;
		}
		eatTime += Time.deltaTime;
		if (eatTime > eatPeriod)
		{
			return GoEat();
		}
		return false;
	}

	public override void BehaviourChangerUpdate()
	{
		base.BehaviourChangerUpdate();
		// A true result means eating just started, and it pre-empts every other state change this
		// frame.
		if (!UpdateFoodTarget())
		{
			if (state != AnimationState.DIE && state != AnimationState.IDLE && state != AnimationState.EMIGRATE && !emigrateBehaviour.Pending() && !dieBehaviour.Pending())
			{
				if (movement.fleeNeighbours.Count > 0)
				{
					OnProsecutor();
				}
				else if (movement.chaseNeighbours.Count > 0)
				{
					OnQuarry();
				}
				else
				{
					// The sleep check runs only when its timer runs out, and not while swimming;
					// the flocking check runs only on frames without a sleep check.
					sleepCheckTimer -= Time.deltaTime;
					if (sleepCheckTimer < 0f && !movement.IsSwiming)
					{
						CheckSleep();
					}
					else if (movement.flockNeighbours.Count > 0 && movement.leader == null && !movement.isLeader)
					{
						OnLeader();
					}
				}
			}
			else
			{
				PendingMovement();
			}
		}
	}

	public bool GoEat()
	{
		// Proceeds when there is a valid new candidate other than the last eaten food, or an
		// existing target the animal is not yet eating.
		if ((candidateFood != null && candidateFood.Feedable && candidateFood != lastEatenFood) || (foodTarget != null && terrestrialState != TerrestrialState.EAT))
		{
			if (candidateFood != null && candidateFood.Feedable && candidateFood != lastEatenFood)
			{
				if (foodTarget != null)
				{
					// Releases the old target's claim so another animal may take it.
					foodTarget.Eater = null;
				}
				foodTarget = candidateFood;
				foodTarget.Eater = this;
			}
			candidateFood = null;
			terrestrialState = TerrestrialState.EAT;
			return true;
		}
		return false;
	}

	internal override void EmigrateTo(Vector2 pos, float emigrationRadius)
	{
		terrestrialState = TerrestrialState.NONE;
		base.EmigrateTo(pos, emigrationRadius);
		previousSpeed = movement.MaxSpeed;
	}

	public override void OnFleeFrom(Vector3 position, float radius = 0f)
	{
		movement.DoFleeFrom(position);
		// The target lies away from the threat, scaled by radius; at the origin, a threat at
		// (1,0,0) with radius 3 gives (-3,0,0). It is used only when already running.
		Vector3 target = trans.position + (trans.position - position) * radius;
		if (state != AnimationState.MOVE || terrestrialState != TerrestrialState.RUN)
		{
			terrestrialState = TerrestrialState.RUN;
		}
		else
		{
			movement.UpdateTarget(target);
		}
	}

	public void CheckStuck()
	{
		if (foodTarget == null && stuck)
		{
			if (movement.inFrontOfWall)
			{
				// Backs off 2 units in the direction opposite the current target, flattened to the
				// ground plane.
				Vector3 backOff = trans.position - movement.target;
				backOff.y = 0f;
				backOff = backOff.normalized * 2f;
				terrestrialState = TerrestrialState.RUN;
				movement.RunTo(trans.position + backOff);
			}
			else if (UnityEngine.Random.Range(0f, 1f) < 0.3f)
			{
				terrestrialState = TerrestrialState.RUN;
				movement.UpdateTarget(GetPositionInRange(5f, 10f));
			}
			else
			{
				terrestrialState = TerrestrialState.WALK;
				movement.UpdateTarget(GetPositionInRange(2f, 3f));
			}
		}
		// Cleared in every case, so each stuck report is handled once.
		stuck = false;
	}

	private void CheckForFood()
	{
		bool showingHunger = Hungry && lastPopup != null;
		if (!lookingForFood)
		{
			return;
		}
		List<FoodGameObject> foodInRadius = SubFoilageController.Instance.GetFoodInRadius(Vec3.XZ(trans.position), 10f);
		// The start cost is above any distance inside the 10-unit scan, even with the +100
		// penalty, so any food that passes the filters can win. If none does, the previous
		// candidateFood is kept.
		float bestCost = 9999f;
		foreach (FoodGameObject food in foodInRadius)
		{
			// While a hunger bubble is showing, only dropped food is considered.
			if (showingHunger && !food.IsDroped())
			{
				continue;
			}
			Vector3 position = food.transform.position;
			float cost = Vec3.Distance(position, trans.position);
			if (food.Feedable && food != lastEatenFood)
			{
				if (state == AnimationState.SLEEP && !food.IsDroped())
				{
					continue;
				}
				// Food already claimed is taken over only if this animal is closer to it than the
				// current eater.
				if (food.Eater == null || cost < Vec3.Distance(position, food.Eater.trans.position))
				{
					if (EnumMaskAttribute.EnumInMaskedAttribute((int)food.FoodCategory, LovedFood))
					{
						// Loved food at 8 units scores -92 and beats neutral food at 3 units;
						// disliked food at 3 scores 103.
						cost -= 100f;
					}
					if (EnumMaskAttribute.EnumInMaskedAttribute((int)food.FoodCategory, DislikedFood))
					{
						cost += 100f;
					}
					// While a food target is held, only dropped food can become the new candidate.
					if (!(cost < bestCost) || (foodTarget != null && !food.IsDroped()))
					{
						continue;
					}
					bestCost = cost;
					candidateFood = food;
					WasHungry = showingHunger;
				}
			}
		}
	}

	protected void CheckSleep()
	{
		// Reset first so the next check waits a full period even when the animal does not fall
		// asleep.
		sleepCheckTimer = sleepCheckPeriod;
		if (IsSleepingTime && state != AnimationState.SLEEP && sleepAnimation != null)
		{
			state = AnimationState.SLEEP;
			terrestrialState = TerrestrialState.NONE;
		}
	}

	public void OnQuarry()
	{
		terrestrialMoveBehaviour.chaseTime += Time.deltaTime;
		// The chase locks onto the first chase neighbour only after chasePeriod has accumulated,
		// and never while swimming.
		if (terrestrialMoveBehaviour.chaseTime > terrestrialMoveBehaviour.chasePeriod && !movement.IsSwiming)
		{
			movement.quarry = movement.chaseNeighbours[0].animalGameObject.Movement;
		}
		if (movement.quarry != null && state != AnimationState.MOVE)
		{
			terrestrialState = TerrestrialState.RUN;
		}
	}

	public void OnProsecutor()
	{
		if (state != AnimationState.MOVE || terrestrialState != TerrestrialState.RUN)
		{
			terrestrialState = TerrestrialState.RUN;
		}
	}

	public void OnLeader()
	{
		if (state != AnimationState.MOVE)
		{
			terrestrialState = TerrestrialState.WALK;
		}
	}

	private void SwitchTerrestrialState(TerrestrialState newState)
	{
		// Re-entering the same state is normally skipped; a restart is forced when moving from a
		// look or idle animation, or when woken from sleep.
		bool forceRestart = (state == AnimationState.LOOK || state == AnimationState.IDLE) && (newState == TerrestrialState.WALK || newState == TerrestrialState.RUN);
		forceRestart = forceRestart || (state == AnimationState.SLEEP && newState != TerrestrialState.NONE);
		if (_terrestrialState == newState && !forceRestart)
		{
			return;
		}
		// A behaviour that does not finish at once is parked in endingBehaviours to wind down.
		if (terrestrialBehaviour != null && !terrestrialBehaviour.End())
		{
			endingBehaviours.Add(terrestrialBehaviour);
		}
		switch (newState)
		{
		case TerrestrialState.RUN:
			state = AnimationState.MOVE;
			terrestrialBehaviour = runBehaviour;
			break;
		case TerrestrialState.WALK:
			state = AnimationState.MOVE;
			terrestrialBehaviour = walkBehaviour;
			break;
		case TerrestrialState.EAT:
			if (waitForWakeUp)
			{
				eatingBehaviour.WaitForWakeUp();
			}
			state = AnimationState.NONE;
			terrestrialBehaviour = eatingBehaviour;
			break;
		case TerrestrialState.IDLE:
			state = AnimationState.NONE;
			terrestrialBehaviour = terrestrialIdleBehaviour;
			break;
		// NONE leaves the animation state unchanged, so a sleep or emigrate state set just before
		// stays in effect.
		case TerrestrialState.NONE:
			terrestrialBehaviour = terrestrialNoneBehaviour;
			break;
		}
		if (terrestrialBehaviour != null)
		{
			terrestrialBehaviour.Start();
		}
	}

	public override Vector3 GetPositionInRange(float range, float minDist, bool fromBiosphere = true)
	{
		// With food targeted, every random destination becomes the food, which steers swimming and
		// unsticking toward it.
		if (foodTarget != null)
		{
			return foodTarget.transform.position;
		}
		return base.GetPositionInRange(range, minDist, fromBiosphere);
	}

	protected override void AnimationUpdate()
	{
		if (waitForAnimation && activeAnimationName != null)
		{
			float time = activeAnimation[activeAnimationName].time;
			if (time < fadeAnimationTime)
			{
				// Fades the one-shot animation in and out. With fadeAnimationTime 0.25 and
				// duration 2, time 0.1 gives 0.4, and time 1.9 gives Lerp(1, 0, 0.6) = 0.4.
				currentAnimationBlend = Mathf.Lerp(0f, 1f, time / fadeAnimationTime);
			}
			else if (time > animationDuration - fadeAnimationTime)
			{
				currentAnimationBlend = Mathf.Lerp(1f, 0f, (time - (animationDuration - fadeAnimationTime)) / fadeAnimationTime);
			}
			else
			{
				currentAnimationBlend = 1f;
			}
			if (!activeAnimation.IsPlaying(activeAnimationName))
			{
				waitForAnimation = false;
			}
			else if (time >= animationDuration)
			{
				activeAnimation.CrossFade(idleAnimation.name, 0.1f);
				waitForAnimation = false;
			}
		}
		else
		{
			currentAnimationBlend = Mathf.MoveTowards(currentAnimationBlend, 0f, Time.deltaTime * 10f);
		}
		// Swim weight scales the movement's swim blend by whatever the action animation leaves
		// free.
		swimingBlend = Mathf.Lerp(0f, 1f - currentAnimationBlend, movement.swimingBlend);
		float walkEndSpeed = movement.walkSpeed * 1.2f;
		float walkToRunSpan = (movement.runSpeed - walkEndSpeed) * 0.3f;
		float idleEndSpeed = 0.5f;
		if (movement.RealVelocityMagnitude == 0f)
		{
			// When standing still but turning faster than 1, speed eases toward at most 0.5,
			// scaled by turn rate over 5, so turning in place blends toward walk.
			speed = (Mathf.Abs(movement.RotationVelocity) > 1f ? Mathf.MoveTowards(speed, Mathf.Lerp(0f, idleEndSpeed, Mathf.Abs(movement.RotationVelocity) / 5f), Time.deltaTime * 10f) : Mathf.MoveTowards(speed, 0f, Time.deltaTime * 10f));
		}
		else
		{
			speed = movement.RealVelocityMagnitude;
		}
		// Mathf.Lerp clamps, so idle, walk and run split the remaining ground weight exactly. With
		// walkSpeed 2 and runSpeed 6, walk ends at 2.4 and spans 1.08. At speed 3, idle is 0, walk
		// is 0.44 of the weight and run 0.56; from speed 3.48 up, it is all run.
		float groundWeight = 1f - currentAnimationBlend - swimingBlend;
		idleBlend = Mathf.Lerp(0f, groundWeight, 1f - speed / idleEndSpeed);
		float walkRunWeight = groundWeight - idleBlend;
		walkBlend = Mathf.Lerp(0f, walkRunWeight, 1f - (speed - walkEndSpeed) / walkToRunSpan);
		runBlend = walkRunWeight - walkBlend;
		if (swimingBlend > 0f && idleSwimingAnimationName != null)
		{
			// Slow swimming shifts part of the swim weight to the idle-swim clip by the same speed
			// curve as idle.
			float idleSwimBlend = Mathf.Lerp(0f, swimingBlend, 1f - speed / idleEndSpeed);
			swimingBlend -= idleSwimBlend;
			activeAnimation.Blend(idleSwimingAnimationName, idleSwimBlend);
		}
		activeAnimation.Blend(swimAnimationName, swimingBlend);
		activeAnimation.Blend(idleAnimationName, idleBlend);
		activeAnimation.Blend(walkAnimationName, walkBlend);
		activeAnimation.Blend(runAnimationName, runBlend);
		if (idleAnimationName != originalIdleAnimationName)
		{
			// Keeps the default idle clip silent when a substitute idle is in use.
			activeAnimation.Blend(originalIdleAnimationName, 0f);
		}
		// Walk plays at 0.7–1 times normal speed and run at 0.7 up to RunAnimationSpeed, both
		// clamped by speed.
		activeAnimation[walkAnimationName].speed = Mathf.Lerp(0.7f, 1f, speed / walkEndSpeed);
		activeAnimation[runAnimationName].speed = Mathf.Lerp(0.7f, RunAnimationSpeed, speed / movement.runSpeed);
		if (activeAnimationName != null && !activeAnimation.IsPlaying(activeAnimationName))
		{
			// Once the action clip stops, any swim mixing transforms are undone and the slot is
			// freed.
			if (animatingBlendSwim)
			{
				UnsetMixingTransforms();
			}
			activeAnimationName = null;
		}
	}

	private void DrawDebugLines()
	{
		if (foodTarget != null)
		{
			Debug.DrawLine(trans.position + Vector3.up, foodTarget.transform.position, Color.white);
		}
	}

	public void OnDrawGizmos()
	{
		if (animalGameObject != null)
		{
			Gizmos.DrawWireSphere(transform.position, animalGameObject.Radius);
		}
	}

	public void OnDestroy()
	{
		// Hides the bubble, clears pooled bubbles on the think bone and releases the food claim
		// before the base teardown, so other animals can take the food.
		if (lastPopup != null)
		{
			lastPopup.Hide();
			lastPopup = null;
		}
		PopupPool popupPool = PopupPool.Instance;
		if (popupPool != null)
		{
			popupPool.RemoveAll(animalGameObject.ActiveBones.ThinkBubbleBone);
		}
		if (foodTarget != null)
		{
			foodTarget.Eater = null;
		}
		foodTarget = null;
		base.OnDestroy();
	}

	private void UpdateThought()
	{
		if (animalGameObject.Growth == GrowthState.Adult)
		{
			return;
		}
		// Hungry when the population's last favourite-food time is older than the controller's
		// hunger time.
		Hungry = Time.time - animalInstance.PopulationInstance.LastFavTime > AnimalController.Instance.HungerTime;
		if (natureController.ViewMode == NatureViewMode.ZoomView)
		{
			// A popup following a different bone no longer belongs to this animal, so it is
			// dropped and the think delay restarts.
			if (lastPopup != null && lastPopup.Follow != animalGameObject.ActiveBones.ThinkBubbleBone)
			{
				lastPopup = null;
				lastThinkTime = Time.time;
			}
			// The 10-second think delay starts when the sub-behaviour becomes able to think.
			if (terrestrialBehaviour.CanThink && !lastBehaviourCanThink)
			{
				lastThinkTime = Time.time;
			}
			if (Hungry && terrestrialBehaviour.CanThink && !swiming && Time.time - lastThinkTime > 10f && Time.time - LastSwimTime > 5f)
			{
				Vector3 toCamera = CameraController.Instance.MainCamera.transform.position - trans.position;
				float cameraDistance = toCamera.magnitude;
				// The dot is negative when the animal is in front of the camera, since toCamera
				// points from the animal back to it.
				if (cameraDistance < 15f && Vector3.Dot(CameraController.Instance.MainCamera.transform.forward, toCamera / cameraDistance) < 0f)
				{
					if (lastPopup == null)
					{
						Texture2D foodTexture = null;
						// Picks the first loved food in this fixed order. No bubble is shown if
						// none matches or if another popup already shows that texture.
						if (EnumMaskAttribute.EnumInMaskedAttribute((int)FoodCategory.Mushroom, LovedFood))
						{
							foodTexture = animalController.MushroomTexture;
						}
						else if (EnumMaskAttribute.EnumInMaskedAttribute((int)FoodCategory.Acorn, LovedFood))
						{
							foodTexture = animalController.AcornTexture;
						}
						else if (EnumMaskAttribute.EnumInMaskedAttribute((int)FoodCategory.BlueBerry, LovedFood))
						{
							foodTexture = animalController.BlueBerryTexture;
						}
						else if (EnumMaskAttribute.EnumInMaskedAttribute((int)FoodCategory.RedBerry, LovedFood))
						{
							foodTexture = animalController.RedBerryTexture;
						}
						else if (EnumMaskAttribute.EnumInMaskedAttribute((int)FoodCategory.Fish, LovedFood))
						{
							foodTexture = animalController.FishTexture;
						}
						if (foodTexture == null || PopupPool.Instance.AnyShowsTexture(foodTexture))
						{
							return;
						}
						bool removedOldBubble = PopupPool.Instance.RemoveAll(animalGameObject.ActiveBones.ThinkBubbleBone);
						// Waits 0.2 seconds before showing when an older bubble on this bone had
						// to be removed first.
						lastPopup = PopupPool.Instance.Show(animalGameObject.ActiveBones.ThinkBubbleBone, Vector3.up * 0.25f, foodTexture, removedOldBubble ? 0.2f : 0f, 1f, 1f, AnimalController.Instance.ThoughtModel);
					}
				}
				else if (lastPopup != null)
				{
					// Each hide path restarts the think timer, so a new bubble needs another 10
					// seconds.
					lastThinkTime = Time.time;
					lastPopup.Hide();
					lastPopup = null;
				}
			}
			else if (lastPopup != null)
			{
				lastThinkTime = Time.time;
				lastPopup.Hide();
				lastPopup = null;
			}
		}
		else if (lastPopup != null)
		{
			lastThinkTime = Time.time;
			lastPopup.Hide();
			lastPopup = null;
		}
		lastBehaviourCanThink = terrestrialBehaviour.CanThink;
	}
}
