/*
 * Ground version of looking around: it stops the animal and plays the look-around clip with a 0.5
 * second blend. When the clip stops playing or maxTimeInState passes, the animal either runs or
 * walks to a new point. End stops the clip explicitly before finishing.
 */
using UnityEngine;

public class TerrestrialLookAroundBehaviour: AnimalLookAroundBehaviour{
	TerrestrialBehaviour context;

	public TerrestrialLookAroundBehaviour(TerrestrialBehaviour context):base(context){
		this.context = context;
	}
	public override void Start (){
		context.movement.WalkTo(context.trans.position);
		context.PlayAnimation(context.lookAroundAnimation,0.5f);
		CanThink = true;
	}
	public override void Update(){
		if(!context.activeAnimation.IsPlaying(context.lookAroundAnimation.name) || context.timeInState > context.maxTimeInState){
			// The chance to run is 1 minus WalkProbability, so a value of 0.8 gives about 20%. An
			// animal with a leader always walks.
			if(Random.Range(0f,1f) > movement.WalkProbability && context.movement.leader == null){
				context.movement.RunTo(context.GetPositionInRange(30, 20, true));
				context.terrestrialState = TerrestrialBehaviour.TerrestrialState.RUN;
			}else{
				context.movement.WalkTo(context.GetPositionInRange(5, 2, true));
				context.terrestrialState = TerrestrialBehaviour.TerrestrialState.WALK;
			}
		}
	}
	
	public override bool End (){
		context.activeAnimation.Stop(context.lookAroundAnimationName);
		return base.End ();
	}
}
