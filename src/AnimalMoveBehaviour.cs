/*
 * Waits for the current movement to finish, then stops the animal where it is and switches it to
 * IDLE.
 */
using UnityEngine;

public class AnimalMoveBehaviour : BehaviourBase{
	public AnimalMoveBehaviour(AnimalBehaviour context):base(context){
	}

	public override void Start (){
	}

	public override void Update(){
		if(afc.movement.finished){
			afc.movement.WalkTo(afc.trans.position);
			afc.state = AnimalBehaviour.AnimationState.IDLE;
		}
	}
}
