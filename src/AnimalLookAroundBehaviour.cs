/*
 * Stops the animal and plays the look-around clip. When no animation is active, or maxTimeInState
 * has passed, the animal is sent to a nearby point in MOVE.
 */
using UnityEngine;

public class AnimalLookAroundBehaviour: BehaviourBase{
	public AnimalLookAroundBehaviour(AnimalBehaviour context):base(context){
	}

	public override void Start (){
		CanThink = true;
		afc.movement.WalkTo(afc.trans.position);
		afc.PlayAnimation(afc.lookAroundAnimation, 0.1f);
	}

	public override void Update(){
		if(afc.activeAnimationName == null || afc.timeInState > afc.maxTimeInState){
			afc.movement.MoveTo(afc.GetPositionInRange(5, 2, true));
			afc.state = AnimalBehaviour.AnimationState.MOVE;
		}
	}
}
