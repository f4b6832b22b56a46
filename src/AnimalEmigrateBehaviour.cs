/*
 * Moves an animal toward the emigration point given to Init, running the behaviour changer and
 * easing fatigue toward 1 each frame. Arriving within emigrationRadius stops the animal and
 * returns it to IDLE. Spending more than 20 seconds here sends it to die instead. In both cases
 * the point is reset to zero, so Pending then reads false.
 */
using UnityEngine;

public class AnimalEmigrateBehaviour : BehaviourBase {
	public Vector3 emigrationPoint;
	public float emigrationRadius;

	public AnimalEmigrateBehaviour(AnimalBehaviour context):base(context){
	}

	public void Init(Vector2 emigrationPosition, float emigrationRadius){
		emigrationPoint = Vec2.XYZ(emigrationPosition);
		this.emigrationRadius = emigrationRadius;
	}

	public bool Pending(){
		return emigrationPoint != Vector3.zero;
	}

	public void StopEmigrating(){
		emigrationPoint = Vector3.zero;
	}

	public override void AwakenStart (){
		afc.movement.RunTo(emigrationPoint);
	}

	public override void AwakenUpdate (){
		afc.BehaviourChangerUpdate();
		movement.UpdateTarget(emigrationPoint);		
		movement.fatigueCoeficient = Mathf.Lerp (movement.fatigueCoeficient, 1f, Time.deltaTime);
		if(afc.timeInState > 20){
			emigrationPoint = Vector3.zero;
			afc.GoDie();			
		}else if(Vec3.Distance(emigrationPoint, movement.position) < emigrationRadius){
			emigrationPoint = Vector3.zero;
			// Running to its own position stops the animal where it arrived.
			afc.movement.RunTo(movement.position);
			afc.state = AnimalBehaviour.AnimationState.IDLE;
		}
	}
}
