/*
 * Eating state. It opens with a surprise: a look-around clip, then a sound and a think-bubble
 * popup. The animal then runs to the food's eating position, turns to face it, and plays an eat
 * clip chosen by whether the food category is disliked, loved or neither. During the clip's
 * chewing window it plays one eat sound, animates the chew and draws dropped food to the mouth.
 * For disliked food the window has zero width, and the food is shaken instead. When the clip ends,
 * or the food is gone or claimed by another animal, the state returns to IDLE.
 */
using UnityEngine;

public class TerrestrialEatingBehaviour : TerrestrialBaseBehaviour {

	/// <summary>
	/// These are clip times in seconds bounding the chewing window. Equal values mark the disliked
	/// reaction.
	/// </summary>
	protected Vector2 currentChewingPeriod;
	protected bool lovingFood = false;
	protected bool shakedFood = false;
	protected string currentEatingAnimationName = null;
	private float lookFoodSurpriseTime = 0;
	private bool doingSurpriseFlag = false;
	bool playedSound;

	/// <summary>
	/// This is the time the run toward the food began, used to give up when the animal is stuck.
	/// </summary>
	float towardsFoodTime;

	public TerrestrialEatingBehaviour(TerrestrialBehaviour context):base(context){
	}

	public override void Start (){
		lovingFood = false;
		shakedFood = false;
		currentEatingAnimationName = null;
		// While waiting for wake-up, the surprise is deferred to AwakenStart.
		if(!waitForWakeUp){
			DoSurprise();
		}else{
			doingSurpriseFlag = false;
			towardsFoodTime = Time.time;
		}
		// The camera focuses on the animal only when it was hungry, the view is zoomed, the food
		// has been dropped and the animal's mesh passes the culling test.
		if(context.WasHungry &&
		   NatureController.Instance.ViewMode == NatureViewMode.ZoomView &&
			context.foodTarget.IsDroped() &&
		   NatureController.Instance.CullingCamera.CullTestBounds(animalGameObject.ActiveMeshRenderer.bounds))
		{
			CameraController.Instance.zoomviewCamera.TargetAnimal(animalGameObject.transform);
			CameraController.Instance.BlockInput();
		}
		if(context.WasHungry && 
		   EnumMaskAttribute.EnumInMaskedAttribute((int)context.foodTarget.FoodCategory, context.LovedFood) &&
		   context.foodTarget.IsDroped()){
			context.animalInstance.PopulationInstance.LastFavTime = Time.time;
		}
	}

	public bool IsEating(){
		return (currentEatingAnimationName != null);
	}

	public override void AwakenStart (){
		DoSurprise();
	}

	public void DoSurprise (){
		movement.WalkTo(movement.position);
		// The sound and popup fire once this 0.1 second delay runs out.
		lookFoodSurpriseTime = 0.1f;
		context.PlayAnimationInWater(context.lookAroundAnimation,0.1f,true,1.8f);
		doingSurpriseFlag = true;
	}

	public override void AwakenUpdate (){
		movement.fatigueCoeficient = Mathf.Lerp (movement.fatigueCoeficient, 1f, Time.deltaTime);
		FoodGameObject foodTarget = context.foodTarget;
		if(foodTarget == null || IsEatenByOtherAnimal(foodTarget)){
			context.foodTarget = null;
			if(!context.PendingMovement()){
				context.terrestrialState = TerrestrialBehaviour.TerrestrialState.IDLE;				
			}
			return;
		}

		if(doingSurpriseFlag){
			if(lookFoodSurpriseTime > 0){
				lookFoodSurpriseTime -= Time.deltaTime;
				if(lookFoodSurpriseTime < 0){
					SimplyAudio.Instance.PlayEffect(AudioHub.Instance.AnimalSuprised,trans.position);
					// Existing bubbles on the think bone are cleared first, and whether any were
					// removed is passed to Pop as 1 or 0.
					bool popped = PopupPool.Instance.RemoveAll(context.animalGameObject.ActiveBones.ThinkBubbleBone);                 
                    if(context.natureController.ViewMode == NatureViewMode.ZoomView){
                        PopupPool.Instance.Pop(context.animalGameObject.ActiveBones.ThinkBubbleBone, Vector3.zero, AnimalController.Instance.SurpriseTexture,popped?1:0,1f,0.2f,0.8f);
                    }
					
				}
			}
			// The surprise ends when the look-around clip stops. The animal then runs to the food,
			// and the stuck timer starts.
			if(context.activeAnimationName != context.lookAroundAnimationName){
				doingSurpriseFlag = false;
				towardsFoodTime = Time.time;
				movement.RunTo(context.foodTarget.EatingPosition);
			}else{
				this.movement.UpdateTarget(this.trans.position);
			}
		}else{
			Transform transform = context.trans;
			Animation activeAnimation = context.activeAnimation;
			Transform mouthBone = animalGameObject.ActiveBones.MouthBone;
			Vector3 eatingPosition = foodTarget.EatingPosition;
			// Only the horizontal offset counts, so height differences are ignored.
			Vector3 diff = eatingPosition-movement.position;
			diff.y = 0;
			
			if(!IsEating()){
				context.UpdateFoodTarget();
				// Close enough means within the sum of the animal's and the food's radii.
				if(diff.magnitude < animalGameObject.Radius+foodTarget.Radius){
					movement.UpdateTarget(transform.position);
					movement.LookAt(eatingPosition, Time.deltaTime*20);
					Vector3 fwd = movement.forward; 
					fwd.y = 0;
					
					var angle = Vector3.Angle(fwd, diff);
					
					// With a mouth bone, the distance is taken from the mouth instead, still
					// flattened.
					if(mouthBone != null){
						diff = eatingPosition-mouthBone.position;
						diff.y = 0;
					}
					// Eating starts when the mouth is within twice the food radius, or the animal
					// faces the food within 2 degrees. For example, a radius of 0.5 allows 1 unit.
					if(diff.magnitude < 2f*foodTarget.Radius || angle < 2f){
						AnimationClip eatingClip;
						GetFoodReactionAnimation(foodTarget, out eatingClip, out currentChewingPeriod);
						currentEatingAnimationName = eatingClip.name;
						context.PlayAnimation(eatingClip,0.2f,true);		
						playedSound = false;
					}
				}else if(context.stuck && Time.time - towardsFoodTime > 2f){
					context.terrestrialState = TerrestrialBehaviour.TerrestrialState.IDLE;	
				}else{
					movement.UpdateTarget(eatingPosition);
					movement.LookAt(foodTarget.transform.position, Time.deltaTime*10);
				}
			}else{
				movement.WalkTo(transform.position);
				if((activeAnimation.IsPlaying(currentEatingAnimationName))){ 
					float t = activeAnimation[currentEatingAnimationName].time;
					// The window is t in (x, y]. For example, a range of (0.5, 1.5) at t=1.0 gives
					// a chew factor of 0.5.
					if(t > currentChewingPeriod.x && t <= currentChewingPeriod.y){
						
						// playedSound limits the eat sound, and the Grow call for loved food, to
						// once per clip.
						if(!playedSound){
							animalGameObject.simplyAudio.PlayEffect(lovingFood?
							                              		  animalGameObject.AnimalAudioHub.EatIntense:
							                              	      animalGameObject.AnimalAudioHub.Eat,movement.position);
							if(lovingFood){
								context.animalGameObject.Grow();
							}
						}
						playedSound = true;
						
						float factor = (t - currentChewingPeriod.x)/(currentChewingPeriod.y - currentChewingPeriod.x);
						foodTarget.AnimateChew(Mathf.Lerp(0,1,factor),lovingFood);

						if(mouthBone != null && foodTarget.IsDroped()){
							Vector3 targetPosition = mouthBone.position;
							foodTarget.transform.position = Vector3.MoveTowards(foodTarget.transform.position,
							                                                    targetPosition-foodTarget.EatOffset,
							                                                    Time.deltaTime*10);
						}
					}else if(!shakedFood && t > currentChewingPeriod.x && currentChewingPeriod.y == currentChewingPeriod.x){
						shakedFood = true;
						if(!playedSound){
							animalGameObject.simplyAudio.PlayEffect(animalGameObject.AnimalAudioHub.EatSniff,movement.position);
							animalGameObject.simplyAudio.PlayEffect(animalGameObject.audioHub.FoodEatDislikeEffect,movement.position);
						}
						playedSound = true;
						foodTarget.DoShake();
					}
				}else{
					// The eat clip has ended here.
					if(lovingFood){
						context.numberTimesAteFavouriteFood++;
					}
					// Only unchewed, meaning disliked, food is remembered as lastEatenFood.
					bool chewed = currentChewingPeriod.x != currentChewingPeriod.y;

					if(!chewed){
						context.lastEatenFood = foodTarget;
					}
					// This clears only the local variable. context.foodTarget is released in End.
					foodTarget = null;
					currentEatingAnimationName = null;
					
					context.terrestrialState = TerrestrialBehaviour.TerrestrialState.IDLE;
				}
			}
		}
	}
	
	/// <summary>
	/// End resets the eating state and releases the food. It returns false while the surprise is
	/// still running, so EndUpdate then waits for the look-around clip to stop.
	/// </summary>
	public override bool End(){
		context.eatTime = 0;
		if(context.foodTarget != null){
			context.foodTarget.FinishEating();
		}
		context.foodTarget = null;
		context.candidateFood = null;
		shakedFood = false;
		currentEatingAnimationName = null;
		return !doingSurpriseFlag;
	}

	public override bool EndUpdate(){
		context.movement.UpdateTarget(trans.position);
		return context.activeAnimationName != context.lookAroundAnimationName;
	}

	bool IsEatenByOtherAnimal(FoodGameObject food){
		return (food.Eater != null && food.Eater != context);
	}

	/// <summary>
	/// Disliked is checked before loved, so a category in both masks gets the sad reaction. The sad
	/// window is EatSadReactionTime at both ends, giving zero width. It returns true only for the
	/// sad clip.
	/// </summary>
	bool GetFoodReactionAnimation(FoodGameObject foodTarget, out AnimationClip clip, out Vector2 chewingPeriod){
		int cat = (int)foodTarget.FoodCategory;
		if(EnumMaskAttribute.EnumInMaskedAttribute(cat, context.DislikedFood)){
			clip = context.EatSadAnimation;
			chewingPeriod = Vector2.one*context.EatSadReactionTime;
			lovingFood = false;
		}else if(EnumMaskAttribute.EnumInMaskedAttribute(cat, context.LovedFood)){
			clip = context.EatVeryHappyAnimation;
			chewingPeriod = context.EatVeryHappyChewRange;
			lovingFood = true;
		}else{
			clip = context.EatHappyAnimation;
			chewingPeriod = context.EatHappyChewRange;
			lovingFood = false;
		}
		return clip == context.EatSadAnimation;
	}

	public override void Destroy (){
		// The remembered disliked food is dropped along with the other references.
		context.lastEatenFood = null;
		base.Destroy ();
	}

}
