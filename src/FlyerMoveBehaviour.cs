/*
 * Flight logic for a flying animal. In FLYING, it plays the glide clip at random intervals from
 * GlideInterval. Within 5 units of the target, it either stops in the current tree or starts a new
 * flight: to the nearest tree with probability FlyToTreeProbability, otherwise around. In
 * FLYING_IN, it approaches a tree in stages and ends in PECKING and IDLE on arrival. The
 * towardsTree flag keeps the approach from returning to the overshoot step.
 */
using UnityEngine;
using System.Collections;

public class FlyerMoveBehaviour : AnimalMoveBehaviour{
	float timeToGlide;
	FlyerBehaviour context;
	Vector2 glideInterval;
	bool towardsTree;

	public FlyerMoveBehaviour(FlyerBehaviour context):base(context){
		this.context = context;
		glideInterval = context.GlideInterval;
	}

	public override void Start (){
		timeToGlide = Random.Range(glideInterval.x,glideInterval.y);
	}

	public IEnumerator LookTowardsBirdPlacement(){
		// Waiting for the end of the frame applies one rotation step after that frame's other
		// updates. It is started every frame while the target is the placement, so it turns the
		// bird a step per frame.
		yield return new WaitForEndOfFrame();
 		Quaternion target = context.targetTree.TransformRotation(context.birdPlacement.localRotation);
		movement.RotateTowards(target, Time.deltaTime*200);
	}

	public override void Update (){
		var targetTree = context.targetTree;
		var originalTarget = context.originalTarget;

		if(targetTree != null){
			movement.StandingAltitude = targetTree.GetBirdPlacementAltitude(context.birdPlacement.localPosition);
		}

		switch(context.flyingState){

		case FlyingState.FLYING_IN:
			// FLYING_IN calls TransformPoint on targetTree without a null check, so it relies on a
			// tree being set.
			Vector3 targetPos = targetTree.TransformPoint(context.birdPlacement.localPosition);
			float distanceToTarget = Vector3.Distance(movement.position, movement.target);

			// The bird overshoots while it is more than 3 units above and away from
			// originalTarget. For example, at height 10 over a target at height 5, the target is
			// pushed 3 to 4 units past originalTarget along the bird's forward direction.
			if(!towardsTree && 
			   trans.position.y - originalTarget.y > 3 &&
			   Vec3.Distance(movement.position,originalTarget) > 3){
				movement.UpdateTarget(originalTarget + movement.forward * Random.Range(3.0f,4.0f));
			}else{
				// Next the bird heads for originalTarget, and switches to the exact placement
				// point once it has finished or is within 5 units.
				if(movement.target != targetPos){
					towardsTree = true;
					movement.UpdateTarget(originalTarget);
					if(movement.finished || distanceToTarget < 5f){
						movement.UpdateTarget(targetPos);
					}
				}else if(movement.target == targetPos){
					context.StartCoroutine(LookTowardsBirdPlacement());

					if(movement.finished){
						movement.UpdateTarget(movement.position);
						context.flyingState = FlyingState.PECKING;
						context.state = AnimalBehaviour.AnimationState.IDLE;
						towardsTree = false;
					}
				}
			}
			break;

		case FlyingState.FLYING:
			towardsTree = false;
			if(timeToGlide > 0){
				timeToGlide-=Time.deltaTime;
				if(timeToGlide < 0){
					context.PlayAnimation(context.GlideAnimation,0.5f,true);
				}
			}else if(context.activeAnimationName == null){
				timeToGlide = Random.Range(glideInterval.x,glideInterval.y);
			}

			// When the target is within 5 units, the bird either picks a new flight or, if it
			// already has a tree, stops in it.
			if(Vec3.Distance(trans.position, movement.target) < 5){
				if(targetTree == null){
					if(Random.Range(0f,1f) < context.FlyToTreeProbability){
						context.FlyToNearestTree();
					}else{
						context.FlyAround();
					}
				}else{
					context.StopInTree(targetTree);
				}
			}

			break;
		}
	}
}
