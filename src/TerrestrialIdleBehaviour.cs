/*
 * Lets the animal think and runs the behaviour changer until it has idled past maxIdleTime, then
 * either looks around or moves to a nearby point.
 */
using UnityEngine;

public class TerrestrialIdleBehaviour : TerrestrialBaseBehaviour {

	public TerrestrialIdleBehaviour(TerrestrialBehaviour context):base(context){
	}

	public override void Update (){
		CanThink = true;
		if(context.timeInState > context.maxIdleTime){
			// Only draws above 0.7 lead to LOOK, about 30% of the time. The rest lead to moving.
			if(Random.Range(0f,1f)>0.7f){ // LOOK OR MOVE
				context.state = AnimalBehaviour.AnimationState.LOOK;
			}else{
				context.movement.MoveTo(context.GetPositionInRange(5, 2, true));
				context.state = AnimalBehaviour.AnimationState.MOVE;
			}
		}else{
			context.BehaviourChangerUpdate();
		}
	}
}
