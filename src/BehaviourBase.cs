/*
 * Base class for per-state animal behaviours, holding references taken from the owning
 * AnimalBehaviour. If WaitForWakeUp is called before Start, the awake path is deferred: each
 * Update runs SleepUpdate until the wake-up clip stops, then AwakenStart runs once and later
 * Updates go to AwakenUpdate. By default End and EndUpdate return true.
 */
using UnityEngine;

public class BehaviourBase{
	protected AnimalBehaviour afc;
	protected Movement movement;
	protected Transform trans;
	protected AnimalGameObject animalGameObject;
	protected bool waitForWakeUp;

	public bool CanThink;

	public BehaviourBase(AnimalBehaviour context){
		this.afc = context;
		this.movement = context.movement;
		this.trans = context.transform;
		this.animalGameObject = context.animalGameObject;
	}

	public virtual void Start(){
		if(!waitForWakeUp){
			AwakenStart();
		}
	}

	public virtual void Update(){
		if(waitForWakeUp){
			SleepUpdate();
		}else{
			AwakenUpdate();
		}
	}

	public virtual void LateUpdate(){
	}

	public virtual bool End(){
		return true;
	}

	public virtual bool EndUpdate(){
		return true;
	}

	public virtual void AwakenUpdate(){

	}

	public virtual void AwakenStart(){
		
	}

	public virtual void SleepUpdate(){
		// This compares clip names, so any other active clip, or none at all, counts as woken.
		if(afc.activeAnimationName != afc.wakeUpAnimation.name){
			waitForWakeUp = false;
			AwakenStart();
		}
	}

	public void WaitForWakeUp(){
		waitForWakeUp = true;
	}

	public virtual void Destroy(){
		afc = null;
		movement = null;
		animalGameObject = null;
	}
}
