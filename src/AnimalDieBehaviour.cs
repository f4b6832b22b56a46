/*
 * Sends a dying animal running to the nearest edge point and removes it from the scene once it
 * gets close to that point or has spent more than 20 seconds in this state. A zero point means no
 * death is pending.
 */
using UnityEngine;

public class AnimalDieBehaviour : BehaviourBase{
	Vector3 diePoint;
	public float maxTimeInState;

	public AnimalDieBehaviour(AnimalBehaviour context):base(context){
	}

	public override void Start(){
		base.Start();
		diePoint = NatureController.Instance.GetClosesEdge(afc.trans.position);
	}

	public bool Pending(){
		return diePoint != Vector3.zero;
	}

	public void StopDying(){
		diePoint = Vector3.zero;
	}

	public override void AwakenStart (){
		afc.movement.RunTo(diePoint);
	}

	public override void AwakenUpdate (){
		afc.movement.fatigueCoeficient = Mathf.MoveTowards (afc.movement.fatigueCoeficient, 1f, Time.deltaTime);
		afc.BehaviourChangerUpdate();
		if(afc.timeInState > 20){
			afc.animalGameObject.RemoveMe();			
		}else if((Vec2.XZ(afc.trans.position)-Vec2.XZ(diePoint)).magnitude < afc.animalGameObject.AnimalInstance.CollisionRadius*6f){
			afc.animalGameObject.RemoveMe();			
		}
		movement.UpdateTarget(diePoint);		
	}
}
