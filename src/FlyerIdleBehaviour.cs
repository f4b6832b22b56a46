/*
 * Idle state for a flying animal perched in a tree. Start flies it to the nearest tree unless it
 * is already within 3 units of its bird placement. LateUpdate keeps pulling the body toward that
 * placement. In the PECKING state, Update turns the bird toward the placement's rotation and plays
 * a random peck clip after a random delay drawn from PeckInterval. When a peck clip ends, the bird
 * flies around if it has idled past maxIdleTime, and otherwise schedules the next peck.
 */
using UnityEngine;

public class FlyerIdleBehaviour : AnimalIdleBehaviour{
	float timeToPeck;
	int currentPeckAnimation;
	FlyerBehaviour context;

	public FlyerIdleBehaviour(FlyerBehaviour context):base(context){
		this.context = context;
		timeToPeck = Random.Range(context.PeckInterval.x,context.PeckInterval.y);
	}

	public override void Start (){
		if(context.targetTree == null || 
		   Vector3.Distance(movement.position, context.targetTree.TransformPoint(context.birdPlacement.localPosition)) > 3){
			context.FlyToNearestTree();
		}
		// A one-frame timer makes the first peck play almost at once, rather than after a full
		// interval.
		timeToPeck = Time.deltaTime;
	}

	public override void LateUpdate (){
		if(context.targetTree != null){
			Vector3 target = context.targetTree.TransformPoint(context.birdPlacement.localPosition);
			movement.MoveTowards(target, Time.deltaTime*2);
		}
	}

	public override void Update (){
	switch(context.flyingState){
		case FlyingState.PECKING:
			// The PECKING case reads targetTree with no null check, so it relies on a tree being
			// set.
			Quaternion target = context.targetTree.TransformRotation(context.birdPlacement.localRotation);
			movement.RotateTowards(target, Time.deltaTime*200);

			if(timeToPeck > 0){
				timeToPeck-=Time.deltaTime;
				if(timeToPeck <= 0){
					currentPeckAnimation = Random.Range(0, context.PeckAnimations.Length);
					context.PlayAnimation(context.PeckAnimations[currentPeckAnimation],0.5f,true);
				}
			}else if(context.activeAnimationName == null){
				if(context.timeInState > context.maxIdleTime){
					context.FlyAround();
				}else{
					var peckInterval = context.PeckInterval;
					timeToPeck = Random.Range(peckInterval.x,peckInterval.y);
				}
			}

			if(context.targetTree != null){
				// The standing altitude is refreshed every frame so the bird stays at the height
				// of its placement on the tree.
				movement.StandingAltitude = context.targetTree.GetBirdPlacementAltitude(context.birdPlacement.localPosition);
			}

			break;
		}
	}
}
