/*
 * Sleep state. On its awake start, the animal walks or runs to a spot beside the nearest tree,
 * plays the go-to-sleep clip and swaps its idle clip for the sleep loop. It then checks
 * IsSleepingTime at intervals and wakes when that turns false. Being fully in water interrupts
 * this with forward wandering, and the sequence restarts after more than 5 seconds out of the
 * water. While the animal is asleep, End returns false and plays the wake-up clip, and EndUpdate
 * then reports done once that clip stops.
 */
using System;
using UnityEngine;
using System.Collections;

public class SleepingBehaviour : BehaviourBase{

	delegate void SleepingEffect();

	enum SleepingState {
		WALKING,
		WALKING_TO_SLEEP_SPOT,
		GOING_TO_SLEEP,
		SLEEPING,
		WAKING_UP
	}
	/// <summary>
	/// GOING_TO_SLEEP is the starting state, so IsSleeping already reads true before AwakenStart
	/// runs.
	/// </summary>
	SleepingState state = SleepingState.GOING_TO_SLEEP;
	float startTime;
	float wakeCheckTimer;
	float timeOutsideWater;
	TreeController treeController;
	Vector3 sleepSpot;

	SleepingEffect currentSleepingEffect;
	SleepingEffect finalSleepingEffect;

	float lastSnoreTime;

	public SleepingBehaviour(AnimalBehaviour context):base(context){
		treeController = TreeController.Instance;
	}

	/// <summary>
	/// This is true only while going to sleep or asleep, not while walking to the spot or waking
	/// up.
	/// </summary>
	public bool IsSleeping{
		get{
			return state == SleepingState.GOING_TO_SLEEP || state == SleepingState.SLEEPING;
		}
	}

	public override void AwakenStart (){
		GoToSleepSpot();


		// A value below 0.4 picks the Z effect, about 40% of the time. Random.Range(0,1f) never
		// exceeds 1, so the second branch covers every other value. The final effect is none
		// either way.
		float randomizer = UnityEngine.Random.Range(0,1f);
		if(randomizer < 0.4f){	 // 40% do effect		
			currentSleepingEffect = ZEffect;
			finalSleepingEffect = NoEffect;
		}else if(randomizer <= 1f){
			currentSleepingEffect = NoEffect;
			finalSleepingEffect = NoEffect;
		}
	}
		
	void GoToSleep(){
		// The blend of the current idle clip is zeroed before its name is replaced, so the clip it
		// names is the one cleared.
		afc.SetAnimationBlend(afc.idleAnimationName, 0f);
		afc.idleAnimationName = afc.idleAnimation.name;
		CanThink = false;
		afc.PlayAnimation(afc.goToSleepAnimation,0.2f,true);
		movement.UpdateTarget(trans.position);
		state = SleepingState.GOING_TO_SLEEP;
		// The first wake check comes after one sleepCheckPeriod. Later checks come after 1 to 3
		// periods.
		wakeCheckTimer = afc.sleepCheckPeriod;
		// After the same 0.2 seconds used for the crossfade, the idle clip becomes the sleep loop.
		afc.StartCoroutine(WaitAndLoadSleepIdle(0.2f));
	}

	void GoToSleepSpot(){
		afc.SetAnimationBlend(afc.idleAnimationName, 0f);
		afc.idleAnimationName = afc.idleAnimation.name;
		sleepSpot = FindSleepSpot();
		state = SleepingState.WALKING_TO_SLEEP_SPOT;
		// A zero point means no tree was found. A swimming animal then gives up and goes idle,
		// while one on land sleeps where it stands.
		if(sleepSpot == Vector3.zero){
			if(movement.IsSwiming){
				afc.state = AnimalBehaviour.AnimationState.IDLE;
			}else{
				GoToSleep();
			}
		}else if(Vec3.Distance(sleepSpot, movement.position) > 10f){
			movement.RunTo(sleepSpot);
		}else{
			movement.MoveTo(sleepSpot);
		}
	}

	public override void AwakenUpdate (){

		afc.BehaviourChangerUpdate();

		this.movement.fatigueCoeficient = Mathf.Lerp (this.movement.fatigueCoeficient, 1f, Time.deltaTime);

		// Only a blend of exactly 1, fully swimming, starts the wander. It also resets the
		// out-of-water timer every such frame.
		if(movement.swimingBlend == 1){
			state = SleepingState.WALKING;

			afc.SetAnimationBlend(afc.idleAnimationName, 0f);
			afc.idleAnimationName = afc.idleAnimation.name;

			movement.Wander = true;
			movement.UpdateTarget(movement.position + movement.forward);
			timeOutsideWater = 0;
		}else if(state == SleepingState.WALKING){
			timeOutsideWater+=Time.deltaTime;
			if(timeOutsideWater > 5){
				movement.Wander = false;
				// Start restarts the sleep sequence through AwakenStart, which finds a new spot.
				Start();
			}else{
				movement.UpdateTarget(movement.position + movement.forward);
			}
		}else if(state == SleepingState.WALKING_TO_SLEEP_SPOT){
			movement.UpdateTarget(sleepSpot);
			// The animal counts as arrived when its movement has finished or it is within five
			// animal radii of the spot.
			if(movement.finished || Vec3.Distance(movement.position,sleepSpot) < afc.animalRadius*5){
				GoToSleep();
			}
		}else{
			movement.UpdateTarget(trans.position);
			if(state == SleepingState.GOING_TO_SLEEP){
				if(afc.activeAnimationName != afc.goToSleepAnimation.name){
					state = SleepingState.SLEEPING;
				}
			}else if(state == SleepingState.SLEEPING){
				// The sleep loop is reapplied as the idle clip on every sleeping frame.
				afc.SetAnimationBlend(afc.idleAnimationName, 0f);
				afc.idleAnimationName = afc.sleepAnimation.name;
				wakeCheckTimer-= Time.deltaTime;
				if(wakeCheckTimer < 0){
					if(!afc.IsSleepingTime){
						state = SleepingState.WAKING_UP;
						afc.PlayAnimation(afc.wakeUpAnimation,0.5f,true);
						afc.StartCoroutine(WaitAndLoadIdle(0.5f));
					}
					// The timer is reset whether or not the animal woke. For example, a period of
					// 10 gives 10 to 30 seconds until the next check.
					wakeCheckTimer = afc.sleepCheckPeriod*UnityEngine.Random.Range(1f,3f);
				}
			}else if(state == SleepingState.WAKING_UP){
				if(afc.activeAnimationName != afc.wakeUpAnimation.name){
					state = SleepingState.WALKING;
					// With movement pending, the animal stays here in WALKING, where the
					// out-of-water timer later restarts sleep.
					if(!afc.PendingMovement()){
						afc.state = AnimalBehaviour.AnimationState.IDLE;
					}
				}
			}
		}
	}

	IEnumerator WaitAndLoadIdle(float time){
		yield return new WaitForSeconds(time);
		afc.SetAnimationBlend(afc.sleepAnimation.name, 0f);
		afc.idleAnimationName = afc.idleAnimation.name;
	}

	IEnumerator WaitAndLoadSleepIdle(float time){
		yield return new WaitForSeconds(time);
		afc.SetAnimationBlend(afc.idleAnimationName, 0f);
		afc.idleAnimationName = afc.sleepAnimation.name;
	}
	
	/// <summary>
	/// Picks a random point on a circle around the nearest tree, at a radius of the animal's radius
	/// plus the tree's collision radius. For example, radii of 1 and 2 give a point 3 units from
	/// Positions. It returns Vector3.zero when there is no tree.
	/// </summary>
	Vector3 FindSleepSpot(){
		float spotDistance = afc.animalGameObject.Radius;
		float randomAngle = UnityEngine.Random.Range(0,2*Mathf.PI);
		TreeObjectInstance targetTree = treeController.NearestTree(Vec3.XZ(movement.position));
		Vector3 sleepPoint = Vector3.zero;

		if(targetTree != null){
			spotDistance+=targetTree.CollisionRadius;
			sleepPoint = targetTree.Positions + new Vector3(Mathf.Sin(randomAngle)*spotDistance,0,Mathf.Cos(randomAngle)*spotDistance);
		}
		return sleepPoint;
	}

	void SnoringEffect(){
		var boneTf = animalGameObject.ActiveBones.NoseBone;
		if(boneTf != null){
			lastSnoreTime = Time.time;
			SnoreEffect.Instance.Fire(boneTf.position, boneTf.right);			
		}
	}

	/// <summary>
	/// The snore-end puff is sized by how long ago the last snore was, within a 0.5 to 1.5 second
	/// window. The time is folded into a triangle that peaks at 1 second. For example, 0.75 and
	/// 1.25 both give 0.25, for a size of Lerp(0.2,0.5,0.5)=0.35, and 1.0 gives the maximum of 0.5.
	/// </summary>
	void EndSnoreEffect(){
		var boneTf = animalGameObject.ActiveBones.NoseBone;
		var diff = Time.time - lastSnoreTime;

		if(diff > 0.5f && diff < 1.5f){
			if(diff > 1f){
				diff = 1.5f - diff;
			}else{
				diff = diff - 0.5f;
			}


			var randomSize = Mathf.Lerp(0.2f, 0.5f, diff*2);

			if(boneTf != null ){
				SnoreEndEffect.Instance.WaitAndFire(0, boneTf.position + boneTf.up * 0.1f, randomSize);			
			}
		}
	}

	void ZEffect(){
		var boneTf = animalGameObject.ActiveBones.NoseBone;
		if(boneTf != null){
			SleepEffect.Instance.Fire(boneTf.position);	
		}
	}

	void NoEffect(){
		
	}
	/// <summary>
	/// Both breath callbacks run the current effect only while SLEEPING and while the game object
	/// has AnimateFx set.
	/// </summary>
	public void BreathIn(){
		if(state == SleepingState.SLEEPING && animalGameObject.AnimateFx){
			currentSleepingEffect();
		}
	}
	public void BreathOut(){
		if(state == SleepingState.SLEEPING && animalGameObject.AnimateFx){
			currentSleepingEffect();
		}
	}

	/// <summary>
	/// While the animal is asleep or falling asleep, End plays the wake-up clip with a crossfade of
	/// 20% of its playing time and returns false, so the caller keeps polling EndUpdate. For
	/// example, a 2 second clip at speed 1 gives 0.4 seconds. Both effects are reset to none, so
	/// later breath callbacks do nothing.
	/// </summary>
	public override bool End(){

		movement.Wander = false;

		bool returnVal = true;

		if(state == SleepingState.SLEEPING || state == SleepingState.GOING_TO_SLEEP){
			finalSleepingEffect();
			afc.SetAnimationBlend(afc.idleAnimationName, 0f);
			afc.idleAnimationName = afc.sleepAnimation.name;
			AnimationState tmp = afc.animalGameObject.AnimalGO.animation[afc.wakeUpAnimation.name];
			this.state = SleepingState.WAKING_UP;
			float wakeUpTime = tmp.length/tmp.speed*0.2f;
			afc.PlayAnimation(afc.wakeUpAnimation,wakeUpTime,true);
			afc.StartCoroutine(WaitAndLoadIdle(wakeUpTime));
			returnVal = false;
		}

		if(state == SleepingState.WAKING_UP){
			returnVal = false;
		}

		currentSleepingEffect = NoEffect;
		finalSleepingEffect = NoEffect;

		return returnVal;
	}

	public override bool EndUpdate (){
		movement.UpdateTarget(trans.position);
		// The behaviour is done once the wake-up clip is no longer the active one.
		return afc.activeAnimationName != afc.wakeUpAnimation.name;
	}
}
