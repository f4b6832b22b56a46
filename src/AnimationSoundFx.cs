/*
 * Turns animation-timed events into footstep, swim and breathing sounds and effects for one
 * animal. Snow footsteps replace normal ones above the nature controller's mountain level. Swim
 * events add ripples, foam and paddle splashes only when effects are enabled for the animal.
 * Paddle splashes cycle through the paws in SwimPawOrder.
 */
using UnityEngine;

public class AnimationSoundFx : MonoBehaviour {
	public AnimalBehaviour behaviour;
	private NatureController natureController;
	public PawBones[] SwimPawOrder;
	private AnimalGameObject animalGameObject;
	private int currentPaw = 0;	
	void Start()
	{
		natureController = NatureController.Instance;

		animalGameObject = behaviour.animalGameObject;
		if (SwimPawOrder == null)
		{
			SwimPawOrder = new PawBones[0];
		}
	}

	void HeavyFootStep()
	{		
		// Uses the snow step when the animal is above MountainLevel.
		var sa = natureController.MountainLevel < behaviour.movement.position.y ? AudioHub.Instance.FootStepSnow : AudioHub.Instance.FootStepHeavy;
		// Heavy steps sound only while running and mostly not walking; light steps below use the
		// opposite test, so blended gaits can play both.
		if (behaviour.runBlend > 0 && behaviour.walkBlend < 0.8f)
		{	
			SimplyAudio.Instance.PlayEffect(sa, transform.position);
		}		
	}
	
	void LightFootStep()
	{
		var sa = natureController.MountainLevel < behaviour.movement.position.y ? AudioHub.Instance.FootStepSnow : AudioHub.Instance.FootStepLight;
		if (behaviour.walkBlend > 0 && behaviour.runBlend < 0.8f)
		{			
			SimplyAudio.Instance.PlayEffect(sa, transform.position);
		}				
	}
	
	void WaterFootStep()
	{
		var beaver = behaviour as BeaverBehaviour;
		
		if (behaviour.swimingBlend > 0)
		{	
			// Diving beavers make no surface swim sound or effects.
			if (beaver == null || !beaver.IsDiving)
			{
				SimplyAudio.Instance.PlayEffect(AudioHub.Instance.AnimalSwim, transform.position);
				
				if (animalGameObject.AnimateFx)
				{				
					// Ripples and foam need water more than 3 units deep and the animal within 1.5
					// units of the surface.
					if (natureController.WaterLevel - animalGameObject.Movement.depth > 3f && ( natureController.WaterLevel - animalGameObject.Movement.position.y) <= 1.5f)
					{
						var p = behaviour.movement.position;
						p.y = natureController.WaterLevel;
						
						AnimalSwimRipple.Instance.Fire(p - animalGameObject.Movement.forward * animalGameObject.Radius * 0.25f, animalGameObject.Radius * 0.75f, animalGameObject.Movement.eulerAngles.y);
						AnimalSwimFoam.Instance.Fire(p + animalGameObject.Movement.forward * animalGameObject.Radius, animalGameObject.Radius * 0.75f, animalGameObject.Movement.eulerAngles.y);
					}
					
					
					var paws = animalGameObject.ActiveBones.Paws;
					
					// Skips the splash when the paw array is missing or too short for the current
					// paw index.
					if (paws != null && SwimPawOrder.Length > 0 && paws.Length > (int)SwimPawOrder[currentPaw])
					{
						var paw = paws[(int)SwimPawOrder[currentPaw]];	
						
						if (paw != null)
						{
							WaterPaddlingEffect.Instance.Fire(paw.position);
						}
					}
				}
			}
			
		}
		// The paw index advances on every event, even when nothing was played.
		if (SwimPawOrder.Length > 0)
		{
			currentPaw = (currentPaw + 1) % SwimPawOrder.Length;
		}
	}
	
	void BreathIn()
	{
		behaviour.OnBreathIn();
	}
	
	void BreathOut()
	{
		behaviour.OnBreathOut();
	}
}
