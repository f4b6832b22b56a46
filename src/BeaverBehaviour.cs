/*
 * Adds diving to terrestrial swimming. SwimUpdate alternates between a surface phase timed by
 * timeOverWater and a dive phase timed by timeBellowWater. Dive and SwimUp set the start and end
 * altitude and an eased duration, and the phase timers only count down after the ease finishes.
 * The body's pitch follows the swim direction more strongly the deeper it is, while bubbles,
 * splashes and back trails are cosmetic side effects.
 */
using UnityEngine;
using System.Collections;

public class BeaverBehaviour : TerrestrialBehaviour {

	public Vector2 TimeBellowWaterInterval;
	public Vector2 TimeOverWaterInterval;
	public AnimationClip DiveAnimation;
	public AnimationClip IdleSwimAnimation;
	
	public float DiveAnimationSpeed = 0.5f;
	public float SwimUpAnimationSpeed = 0.8f;
	
	private float swimFrom;
	private float swimTo;
	
	private float timeOverWater;	
	private float timeBellowWater;
	
	private float swimAngleRotation;
	private float swimTargetAngleRotation;
	
	[HideInInspector]
	public bool IsDiving
	{
		get
		{
			// A value of -1 or 0 means the beaver is not diving; AnimationSoundFx reads this to
			// mute surface effects.
			return timeBellowWater > 0;
		}
	}
	
	private float swimAnimationTime;
	
	private float currentSwimDuration;
	
	private float targetSwimDepth;
	private float targetAltitude;
	
	private float preDiveDuration;
	private float swimAngle;
	
	public void Start ()
	{
		base.Start();
		timeBellowWater = -1;
		
		timeOverWater = Random.Range(TimeBellowWaterInterval.x, TimeBellowWaterInterval.y);
		
		swimFrom = movement.SwimingAltitude;
		swimTo = swimFrom;
		targetSwimDepth = Random.Range(0.7f,1f);
	
		// The dive animation is started this long before the dive, so it leads into it.
		preDiveDuration = activeAnimation[DiveAnimation.name].length * 0.5f;
		
	}
	
	protected void OnStopSwiming()
	{		
		base.OnStopSwiming();
		timeOverWater = Random.Range(TimeOverWaterInterval.x,TimeOverWaterInterval.y);
		timeBellowWater = 0;
	}
	
	public void SwimUp()
	{					
		timeOverWater = Random.Range(TimeOverWaterInterval.x,TimeOverWaterInterval.y);		
		
		swimFrom = movement.swimingAltitude;
		swimAnimationTime = 0;
		
		swimTo = movement.SwimingAltitude;
		// The duration scales with the distance between ground and water level; for example, 4
		// units at 0.8 gives 3.2 s.
		currentSwimDuration = SwimUpAnimationSpeed * Mathf.Abs(NatureLib.GetDepth(movement.position.XZ()) - natureController.WaterLevel);
	}
	
	public void Dive()
	{
		timeBellowWater = Random.Range(TimeBellowWaterInterval.x,TimeBellowWaterInterval.y);		
		
		swimFrom = movement.swimingAltitude;
		swimTo = movement.depth;	
		swimAnimationTime = 0;
		
		targetSwimDepth = Random.Range(0.7f,1f);		
		// For example, 4 units of water depth at 0.5 gives a 2 s descent.
		currentSwimDuration = DiveAnimationSpeed * Mathf.Abs(NatureLib.GetDepth(movement.position.XZ()) - natureController.WaterLevel);	
		
		SimplyAudio.Instance.PlayEffect(AudioHub.Instance.AnimalSplash, movement.position);
		
	}
	
	protected override void SwimUpdate()
	{
		// The previous speed is saved before the swim speed is forced.
		if (movement.MaxSpeed != movement.SwimSpeed)
		{
			previousSpeed = movement.MaxSpeed;
			movement.MaxSpeed = movement.SwimSpeed;
		}

		swimAnimationTime += Time.deltaTime;
		
		float v = Mathf.Min(swimAnimationTime / currentSwimDuration ,1);		
		float p = Ease.ExpoEaseOut(v, 0, 1, 1);
	
		targetAltitude = swimFrom + p * (swimTo - swimFrom);
		
		// The eased target is followed at most 10 units per second, which smooths jumps when
		// swimTo changes.
		movement.swimingAltitude = Mathf.MoveTowards(movement.swimingAltitude, targetAltitude, Time.deltaTime * 10);

		Vector3 dir = trans.InverseTransformDirection(movement.movementVector.normalized);
		
		Debug.DrawRay(trans.position, movement.movementVector.normalized, Color.white, 10f);
		
		// Pitch from the local movement direction, kept within 315..45 degrees across the 0 wrap.
		swimTargetAngleRotation = ClampAngle(360 - (Mathf.Atan2(dir.y,dir.z) * Mathf.Rad2Deg), 315, 45);
		// Fully at the surface gives no pitch; 0.8 units under water gives the full pitch.
		swimAngleRotation = Mathf.LerpAngle(0, swimTargetAngleRotation, (movement.waterLevel - movement.swimingAltitude) / 0.8f);
		swimAngle = Mathf.LerpAngle(swimAngle, swimAngleRotation, Time.deltaTime * 5f);
		movement.swimingSurfaceRotation = swimAngle;
		
				
		if (timeBellowWater > 0)
		{
			if (p >= 1)
			{		
				timeBellowWater -= Time.deltaTime;
			}
			
			if (timeBellowWater < 0)
			{
				SwimUp();
			}
			else
			{
				// On roughly 30% of every 20th frame, a bubble burst comes from the mouth.
				if (animalGameObject.AnimateFx && (Time.frameCount % 20 == 10) && Random.Range(0f,1f) < 0.3f)
				{					
					var mouth = animalGameObject.ActiveBones.MouthBone;
					
					if (mouth != null)
					{
						BubblesEffect.Instance.Fire(mouth.position);
					}
				}
				// Keeps the target depth as a 0.7 to 1 fraction of the water depth, never above
				// the normal swimming altitude.
				swimTo = Mathf.Min((movement.depth - movement.waterLevel) * targetSwimDepth, movement.SwimingAltitude);
			}
				
		}
		if (timeOverWater > 0)
		{
			float t = timeOverWater;
			
			if (p >= 1)
			{									
				timeOverWater -= Time.deltaTime;								
			}
			
			bool canDive = (movement.waterLevel - movement.depth) > 2f;
			
			// Fires exactly in the frame when the timer crosses preDiveDuration; the splash
			// follows 0.5 s later.
			if (canDive && (t > preDiveDuration && timeOverWater < preDiveDuration)) {	
				StartCoroutine(WaitAndShoot(0.5f));
				PlayAnimation(DiveAnimation, preDiveDuration);
			}
			
			if (timeOverWater < 0)
			{
				
				// Water 2 units deep or less cannot be dived into, so the surface timer simply
				// restarts.
				if (canDive)
				{
					Dive();
				}
				else
				{
					timeOverWater = Random.Range(TimeOverWaterInterval.x,TimeOverWaterInterval.y);		
				}				
			}
			else
			{
				if (animalGameObject.AnimateFx)
				{
					WaterBackTrail.Instance.Fire (movement.position - movement.forward * animalGameObject.Radius);
				}
			}
		}
	}

	private IEnumerator WaitAndShoot (float time)
	{
		yield return new WaitForSeconds(time);
		
		var pos = movement.position;
		
		pos.y = natureController.WaterLevel;
		
		WaterDiveSplash.Instance.Fire(pos, animalGameObject.Radius);
	}
	
	private float ClampAngle(float value, float min, float max) {
		float a = Mathf.Abs(value - min);
		float b = Mathf.Abs(value - max);
		// Example: a value of 200 with min 315 and max 45 gives a = 115 and b = 155, so it snaps
		// to the nearer bound, 315.
		if (value > max && value < min) {
			value = a > b ? max : min;
		}
		return value;
	}

}
