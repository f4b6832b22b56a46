/*
 * Base for ground-animal behaviours, keeping a typed TerrestrialBehaviour reference that Destroy
 * clears along with the base references.
 */
using UnityEngine;

public class TerrestrialBaseBehaviour : BehaviourBase{
	protected TerrestrialBehaviour context;

	public TerrestrialBaseBehaviour(TerrestrialBehaviour context):base(context){
		this.context = context;
	}

	public override void Destroy(){
		context = null;
		base.Destroy();
	}
}
