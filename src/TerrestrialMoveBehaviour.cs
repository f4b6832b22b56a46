/*
 * Runs ground movement for an animal. Each frame, Update handles at most one social role, in
 * priority order: a food target (nothing to do), being chased, chasing, following a leader, or
 * leading. It then updates fatigue and passes control to the context's current terrestrial
 * behaviour. Start draws random play, movement and chase timers, with young animals getting double
 * durations and half periods.
 */
using UnityEngine;

public class TerrestrialMoveBehaviour : AnimalMoveBehaviour
{
	TerrestrialBehaviour context;

	public TerrestrialMoveBehaviour(TerrestrialBehaviour context) : base(context)
	{
		this.context = context;
	}

	public float movingTime;
	
	float playTime;
	float playPeriodRange;
	float playDuration;

	float movementPeriod;
	float movementDuration;

	//--------------------------------------------------------------------------------------------
	// CHASING

	float chaseDuration;
	
	public float chaseTime;

	public float chasePeriod;

	public override void Start()
	{
		movement = context.movement;
		trans = context.trans;

		bool isKid = context.animalGameObject.Growth != GrowthState.Adult;

		ComputePlayTimes();
		ComputeMovingTimes(isKid);
		ComputeChaseTimes(isKid);

		// Overwrites the zero set by ComputeMovingTimes with a random starting point.
		movingTime = Random.Range(0, movementDuration);
	}

	public override void Update()
	{
		// A food target takes precedence, and all social updates are skipped.
		if (context.foodTarget != null)
		{
		}
		else if (movement.prosecutor != null)
		{
			ProsecutorUpdate();
		}
		else if (movement.quarry != null)
		{
			QuarryUpdate();
		}
		else if (movement.leader != null)
		{
			FollowLeaderUpdate();
		}
		else if (movement.isLeader)
		{
			LeaderUpdate();
		}

		if (!context.swiming && 
		    Time.time - context.LastSwimTime > 2)
		{		
			float maxDuration;
			if ((context.terrestrialState == TerrestrialBehaviour.TerrestrialState.RUN ||
				context.terrestrialState == TerrestrialBehaviour.TerrestrialState.WALK) &&
			    movement.quarry != null)
			{
				// Moving time builds up only while running or walking after a quarry. It wraps to
				// 0 after chaseDuration + movementPeriod.
				movingTime += Time.deltaTime;
				if (movingTime > chaseDuration + movementPeriod)
				{
					movingTime = 0;
				}
				maxDuration = chaseDuration;
			}
			else
			{
				movingTime = Mathf.MoveTowards(movingTime, 0, Time.deltaTime);
				maxDuration = movementDuration;
			}
	
			// Clamping keeps the eased input within maxDuration.
			movement.fatigueCoeficient = 1 - Ease.QuintEaseIn(Mathf.Clamp(movingTime, 0, maxDuration), 0, 1, maxDuration);
		}
		else
		{
			// While swimming, or within 2 seconds after, fatigue moves at one unit per second:
			// toward 0 when chasing on land, otherwise toward 1.
			movement.fatigueCoeficient = Mathf.MoveTowards(movement.fatigueCoeficient, movement.quarry != null && !context.swiming ? 0 : 1f, Time.deltaTime);
		}

		context.terrestrialBehaviour.Update();
	}

	protected void FollowLeaderUpdate()
	{
		float distance = Vector3.Distance(movement.position, movement.leader.position);
		// Inside the neighbour radius the animal stops following. Beyond it, it switches once to
		// RUN and picks a new target.
		if ( distance > movement.NeighbourRadius)
		{
			movement.DoFollowLeader();
			if (distance > movement.NeighbourRadius || movement.leader.IsRunning)
			{
				if (context.terrestrialState != TerrestrialBehaviour.TerrestrialState.RUN)
				{
					context.terrestrialState = TerrestrialBehaviour.TerrestrialState.RUN;
					movement.WalkTo(context.GetPositionInRange(5, 2, true));
				}
			}
			else if (distance < movement.NeighbourRadius * 0.8f)
			{
				if (context.terrestrialState != TerrestrialBehaviour.TerrestrialState.WALK)
				{
					context.terrestrialState = TerrestrialBehaviour.TerrestrialState.WALK;
					movement.WalkTo(context.GetPositionInRange(5, 2, true));
				}
			}
		}
		else
		{
			movement.IgnoreFollowLeader();
		}
	}

	protected void LeaderUpdate()
	{
		if (context.PlayProbability > 0)
		{
			// update 
			float lastPlayTime = playTime;
			playTime += Time.deltaTime;

			// si el tiempo se pasa del tiempo de espera, entramos en juego
			if (lastPlayTime < playPeriodRange && playTime > playPeriodRange)
			{
				if (Random.Range(0, 1f) < context.PlayProbability)
				{
					movement.groupalPlay = true;
				}
				else
				{
					// A failed roll draws new times and restarts the wait.
					ComputePlayTimes();
				}
			}
			// cuando salimos del juego empezamos un nuevo periodo
			else if (lastPlayTime < playDuration && playTime > playDuration)
			{
				movement.groupalPlay = false;
				ComputePlayTimes();
			}
		}
	}

	protected void QuarryUpdate()
	{
		float distance = Vector3.Distance(movement.quarry.position, movement.position);
		// The chase is dropped when the quarry gets beyond the neighbour radius or the animal
		// swims. Walking to its own position stops it.
		if (distance > movement.NeighbourRadius
		    || context.swiming)
		{
			movement.quarry = null;
			movement.WalkTo(trans.position);

			if (chaseTime > chaseDuration)
			{
				chaseTime = 0;
			}
		}
	}

	protected void ProsecutorUpdate()
	{
		// A pursuer more than 20 units away is forgotten.
		if (Vector3.Distance(movement.prosecutor.position, trans.position) > 20)
		{
			movement.prosecutor = null;
		}
	}

	public void ComputeMovingTimes(bool isKid)
	{
		movingTime = 0;
		Vector2 mdr = context.MovementDurationRange, mpr = context.MovementPeriodRange;
		// Example: a range of (4, 8) gives 4..8 seconds for adults and 8..16 for young animals.
		movementDuration = Random.Range(context.MovementDurationRange.x, mdr.y) * (isKid ? 2 : 1);
		movementPeriod = Random.Range(mpr.x, mpr.y) * (isKid ? 0.5f : 1);
	}

	protected void ComputePlayTimes()
	{
		playTime = 0;
		playPeriodRange = Random.Range(context.PlayPeriodRange.x, context.PlayPeriodRange.y);
		// playDuration is the end time counted from playTime = 0, not the length of play.
		playDuration = playPeriodRange + Random.Range(context.PlayDurationRange.x, context.PlayDurationRange.y);
	}

	public void ComputeChaseTimes(bool isKid)
	{
		chaseTime = 0;
		chaseDuration = Random.Range(context.ChaseDurationRange.x, context.ChaseDurationRange.y) * (isKid ? 2 : 1);
		chasePeriod = Random.Range(context.ChasePeriodRange.x, context.ChasePeriodRange.y) * (isKid ? 0.5f : 1);
	}
	
}
