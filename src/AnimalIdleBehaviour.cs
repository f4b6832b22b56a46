/*
 * Keeps the animal in place until it has idled past maxIdleTime, then picks with even odds between
 * looking around and moving to a nearby point.
 */
using UnityEngine;

public class AnimalIdleBehaviour : BehaviourBase{
	public AnimalIdleBehaviour(AnimalBehaviour context):base(context){
	}

	public override void Start (){
		afc.movement.WalkTo(afc.trans.position);
	}

	public override void Update(){
		if(afc.timeInState > afc.maxIdleTime){
			if(Random.Range(0f,1f) > 0.5f){ // LOOK OR MOVE
				afc.state = AnimalBehaviour.AnimationState.LOOK;
			}else{
				afc.movement.MoveTo(afc.GetPositionInRange(5, 2, true));
				afc.state = AnimalBehaviour.AnimationState.MOVE;
			}
		}
	}
}
