/*
 * Moves one animal each frame over ground, through water or in flight. Update blends seek, chase,
 * evade, leader-following and flocking forces into a target velocity. It turns the yaw toward that
 * velocity using whisker raycasts, moves along the current forward, pushes out of overlaps and
 * clamps to safe ground. It then sets height, pitch and roll from terrain depth, water level and
 * the surface normal. LateUpdate reads the transform back to measure real speed and turn rate,
 * which the next Update uses for turn speed, tilt and ray length. Start must run before Update,
 * and callers set a goal through WalkTo, RunTo, MoveTo or UpdateTarget.
 */
using System.Collections.Generic;
using UnityEngine;

public class Movement : MonoBehaviour {
	/// <summary>
	/// Arrival threshold for the distance to target; Update compares the horizontal distance to it,
	/// while UpdateTarget uses 0.1 instead for flyers.
	/// </summary>
	private const float DISTANCE_TO_FINISH = 0.5f;
	private Transform trans;
	/// <summary>
	/// Cached copies of the transform; they are filled in Awake and refreshed in LateUpdate, and
	/// Update also writes position when it moves.
	/// </summary>
	[HideInInspector] public Vector3 forward;
	[HideInInspector] public Vector3 position;
	private AnimalController		animalController;
	private NatureController		natureController;
	private AnimalGameObject		animalGameObject;
	[HideInInspector] public AnimalObjectInstance	animalInstance;
	private AnimalBehaviour			animalBehaviour;

	/// <summary>
	/// Goal after PosSafe clamping; targetPosition below is the next position that Move and the
	/// height step compute before it is written to the transform.
	/// </summary>
	[HideInInspector] public Vector3 target;
	[HideInInspector] public float targetRotation;

	private Vector3 targetPosition;
	[HideInInspector] public Vector3 velocity;
	[HideInInspector] public float velocityMagnitude;
	/// <summary>
	/// Reset by GoTo and increased by each Move step.
	/// </summary>
	private float runDistance;
	private Vector3 targetVelocity;
	[HideInInspector]
	public float MaxSpeed = 10;
	[HideInInspector] public float walkSpeed;
	[HideInInspector] public float runSpeed;
	[HideInInspector] public bool finished;
	private float radius;
	[HideInInspector] public float waterLevel;

	public AnimalObjectInstance closestChase;
	public AnimalObjectInstance closestFlee;
	public AnimalObjectInstance closestFlock;

	public List<AnimalObjectInstance> neighbours = new List<AnimalObjectInstance>();
	public List<AnimalObjectInstance> chaseNeighbours = new List<AnimalObjectInstance>();
	public List<AnimalObjectInstance> fleeNeighbours = new List<AnimalObjectInstance>();
	public List<AnimalObjectInstance> flockNeighbours = new List<AnimalObjectInstance>();
	/// <summary>
	/// Accumulates frame time; UpdateNeighbours runs and resets it once it reaches
	/// checkNeighboursInterval.
	/// </summary>
	protected float checkNeighboursTime;
	protected float checkNeighboursInterval = 2;
	public float NeighbourRadius = 5;
	public float DecelerateDistance = 2;
	public float WalkProbability = 0.5f;
	public float MaxSpeedTilt = 15;

	private float AngleDistance = 0.5f;
	public float SwimSpeed = 2;
	public float SwimingAltitude = 1.5f;
	public float WaterBorderMargin = 1;
	public float WaterLevelMargin = 0.5f;
	/// <summary>
	/// Speed factor from slope, set in Update and applied in Move; it is 1 under water.
	/// </summary>
	private float movementCorrectorDueToRotation = 1;
	
	private float wanderAngle = 0;

	public float FlockWeight = 1;
	public float ChaseWeight = 2;
	public float FleeWeight = 3;
	public float fatigueCoeficient = 1;
	protected List<Vector3> fleePositions = new List<Vector3>();
	[HideInInspector]
	public float extraRotationMultiplier = -1;
	private float checkCollisionPeriod = 0.25f;
	/// <summary>
	/// Starts above checkCollisionPeriod, so the first CollisionAvoidance call raycasts at once.
	/// </summary>
	private float checkCollisionTime = 0.3f;
	private float computeFlockPeriod = 2;
	/// <summary>
	/// Starts at 0.4 against a period of 2, so ComputeFlock first recomputes after about 1.6
	/// seconds of calls and returns zero until then.
	/// </summary>
	private float computeFlockTime = 0.4f;
	private float solveCollisionTime = 0.4f;
	private float solveCollisionsPeriod;
	
	private Vector3 separationForce = Vector3.zero;
	private Vector3 cohesionForce = Vector3.zero;
	private Vector3 alignmentForce = Vector3.zero;
	private Vector3 flockSteering = Vector3.zero;

	[HideInInspector] public Vector3 flockPosition;
	[HideInInspector] public bool groupalPlay;

	public Vector2 RotationWalkSpeedRange;
	private float rotationWalkSpeed;	
	public Vector2 RotationRunSpeedRange;
	private float rotationRunSpeed;
	public Vector2 WalkSpeedRange;
	public Vector2 RunSpeedRange;

	[HideInInspector] public bool isFlying = false;
	public float StandingAltitude;
	private float altitude;
	
	private float timeSinceMovement;

	[HideInInspector] public Vector3 eulerAngles;

	[HideInInspector]
	public float movement;
	[HideInInspector]
	public float RealVelocityMagnitude;
	[HideInInspector]
	public float RotationVelocity;
	[HideInInspector]
	public Vector3 previousPosition;
	[HideInInspector]
	public Vector3 previousRotation;
	[HideInInspector]
	public float depth;
	[HideInInspector]
	public float surfaceRotation;
	[HideInInspector]
	public bool hasMoved = false;
	[HideInInspector]
	public Vector3 movementVector;
	[HideInInspector]
	public float swimingAltitude;
	[HideInInspector]
	public float distanceToTarget;

	/// <summary>
	/// -1 never equals a ground version, so the first Update always runs Move and the depth query.
	/// </summary>
	private int lastGroundVersion = -1;
	[HideInInspector]
	public Vector3 flockDirection;
	[HideInInspector]
	public Vector3 leaderDirection;
	[HideInInspector]
	public float swimingBlend;
	[HideInInspector]
	public float swimingSurfaceRotation;
	/// <summary>
	/// Per-animal side preference used when only the forward whisker hits.
	/// </summary>
	private bool lefti;
	[HideInInspector]
	public Movement quarry;
	[HideInInspector]
	public Movement leader;
	private bool followLeader;
	[HideInInspector]
	public Movement prosecutor;
	[HideInInspector]
	public bool isLeader;
	[HideInInspector]
	public bool inFrontOfWall;
	[HideInInspector]
	public bool Wander;

	private Vector3 normal;
	private bool hit_right;
	private bool hit_left;
	private bool hit_forward;

	/// <summary>
	/// Exact float comparison, so it holds only once MoveTowardsAngle has landed precisely on the
	/// target yaw.
	/// </summary>
	public bool FinishedRotation {
		get {
			return targetRotation == eulerAngles.y;
		}
	}

	/// <summary>
	/// Caches position and forward before Start, so other components can read them in their own
	/// Start.
	/// </summary>
	void Awake() {
		trans = transform;
		forward = trans.forward;
		position = trans.position;
	}

	// Use this for initialization
	void Start () {
		lefti = UnityEngine.Random.value < 0.5f;
		animalController = AnimalController.Instance;
		natureController = NatureController.Instance;
		animalGameObject = GetComponent<AnimalGameObject>();
		animalInstance = animalGameObject.AnimalInstance;
		radius = animalInstance.CollisionRadius;
		animalBehaviour = GetComponent<AnimalBehaviour>();

		// Walk, run and both turn speeds are drawn once per animal from their inspector ranges.
		walkSpeed = Random.Range(WalkSpeedRange.x, WalkSpeedRange.y);
		runSpeed = Random.Range(RunSpeedRange.x, RunSpeedRange.y);

        rotationWalkSpeed = Random.Range(RotationWalkSpeedRange.x, RotationWalkSpeedRange.y);
        rotationRunSpeed = Random.Range(RotationRunSpeedRange.x, RotationRunSpeedRange.y);

        previousPosition = trans.position;
		previousRotation = trans.eulerAngles;


		target = previousPosition;
		targetPosition = target;
		velocity = Vector3.zero;
		targetVelocity = velocity;

		altitude = StandingAltitude;

		eulerAngles = trans.eulerAngles;
		// A random initial heading, applied to the transform immediately.
		targetRotation = Random.Range(0f, 360f);
		eulerAngles.y = targetRotation;
		trans.eulerAngles = eulerAngles;

		waterLevel = natureController.WaterLevel;
		// Turns the inspector factor into an absolute height: the water level minus factor ×
		// collision radius × overall bone scale; e.g. water 10, factor 1.5, radius 0.4 and scale 1
		// give 9.4.
		SwimingAltitude = waterLevel - SwimingAltitude * radius * this.animalGameObject.BoneScaleFor(TransformType.Overall);
		// Lowers the stored water level by the margin, e.g. 10 → 9.5, which shifts both swim
		// blending and the slope-correction test.
		waterLevel -= WaterLevelMargin;
		swimingAltitude = SwimingAltitude;
	}

	/// <summary>
	/// Sets the cruise speed that Seek scales by, then starts the move.
	/// </summary>
	public Vector3 RunTo(Vector3 position){
		MaxSpeed = runSpeed;
		return GoTo(position);
	}

	public Vector3 WalkTo(Vector3 position){
		MaxSpeed = walkSpeed;
		return GoTo(position);
	}
    /// <summary>
    /// Walks with probability WalkProbability, otherwise runs.
    /// </summary>
    public Vector3 MoveTo(Vector3 position) {
        if (UnityEngine.Random.Range(0f, 1f) < WalkProbability) {
            return WalkTo(position);
        } else {
            return RunTo(position);
        }
    }
    /// <summary>
    /// Sets the goal and resets the run counters; returns the clamped goal, which may differ from
    /// the requested point.
    /// </summary>
    protected Vector3 GoTo(Vector3 position){
		UpdateTarget(position);
		runDistance = 0;
		timeSinceMovement = 0;
		return target;
	}

	/// <summary>
	/// Clamps the goal to a safe position for this radius; this distance includes height, while
	/// Update later recomputes it horizontally with the fixed 0.5 threshold.
	/// </summary>
	public void UpdateTarget(Vector3 position){
		target = natureController.PosSafe(position, radius);
        distanceToTarget = Vec3.Distance(target, this.position);
        finished = distanceToTarget <= (isFlying ? 0.1f: DISTANCE_TO_FINISH);
	}
	public bool IsRunning {
		get {
			return RealVelocityMagnitude > walkSpeed;
		}
	}
	public bool IsSwiming {
		get {
			return swimingBlend > 0;
		}
	}

	/// <summary>
	/// Per frame: refresh neighbours on a timer, build targetVelocity unless finished, turn the
	/// yaw, move and set height, set pitch and roll, then write to the transform.
	/// </summary>
	void Update () {
		timeSinceMovement += Time.deltaTime;

		checkNeighboursTime += Time.deltaTime;
		if(checkNeighboursTime >= checkNeighboursInterval) {
			UpdateNeighbours();
		}

		// When finished, targetVelocity keeps its last value and is decayed at the end of Update.
		if(!finished){
			Vector3 seekForce = Vector3.zero;
			Vector3 fleeForce = Vector3.zero;
			Vector3 chaseForce = Vector3.zero;
			// The base seek force counts as weight 1; every added force adds its weight here, so
			// the division below yields a weighted average.
			float totalWeight = 1;
			float chaseWeight = 0;
			float flockWeight = 0;
			float fleeWeight = 0;

			ComputeSteeringForces(ref chaseForce, ref fleeForce);
			// fleePositions is filled by DoFleeFrom during the frame; while it has entries the
			// animal seeks its target directly, and otherwise the first matching case of this
			// chain wins.
			if(fleePositions.Count == 0) {
				if(animalBehaviour.foodTarget != null || animalBehaviour.candidateFood != null) {
					seekForce = Seek(target);
				} else if(animalBehaviour.IgnoreNeighbours) {
					seekForce = Seek(target);
				} else if(Wander) {
					seekForce = Seek(DoWander());
				} else if(prosecutor != null) {
					// Evading a prosecutor is weighted 10 against seek's 1 and also switches on
					// the flee and flock terms.
					seekForce = Evade(prosecutor) * 10;
					totalWeight += 10;
					fleeWeight = 5;
					flockWeight = 2;	
				}else if(quarry != null) {
					seekForce = Chase(quarry) * 10;
					totalWeight += 10;
					flockWeight = 2;	
				}else if(followLeader && leader != null) {
					seekForce = FollowLeader(leader) * 10;
					totalWeight += 10;
					flockWeight = 5;
				} else {
					seekForce = Seek(target);
				}
			} else {
				seekForce = Seek(target);
			}
			
			float weight = ChaseWeight * chaseWeight;
			if(weight != 0 && chaseForce != Vector3.zero) {
				totalWeight += weight;
				seekForce += chaseForce * weight;
			}
			
			weight = FleeWeight * fleeWeight;
			if(weight != 0 && fleeForce != Vector3.zero) {
				totalWeight += FleeWeight * weight;
				seekForce += fleeForce * weight;
			}

			// Flocking is mixed in only by the prosecutor, quarry and leader cases; e.g. following
			// a leader gives seek×10 + flock×5 divided by 1+10+5 = 16.
			weight = FlockWeight * flockWeight;
			Vector3 flock;
			if(weight != 0){
				flock = ComputeFlock();
				if(flock != Vector3.zero) {
					totalWeight += weight;
					seekForce += flock * weight;
				}
			}

			// A pull toward the flock centre weighted at a quarter of the weight gathered so far;
			// with a total of 16 it adds 4, for a total of 20.
			if(groupalPlay && flockPosition != Vector3.zero) {
				weight = totalWeight * (1f / 4f);
				flock = Seek(flockPosition, isDeltaMovement: false);
				if(flock != Vector3.zero) {
					seekForce += flock * weight;
					totalWeight += weight;
				}
			}

			// Steering stays horizontal; height is set separately from terrain and water.
			seekForce.y = 0;
			seekForce /= totalWeight;
			// A wall push outweighs the blended steering 10 to 1.
			flock = AvoidWalls();
			if(flock != Vector3.zero){
				seekForce = (seekForce + 10f * flock) / 11f;
			}
			// Delta mode moves in the direction of seekForce at MaxSpeed but slows by distance to
			// the real target, so a short steering vector does not trigger deceleration.
			targetVelocity = Seek(position + seekForce, isDeltaMovement: true);
			targetVelocity.y = 0;
			Debug.DrawRay(position + Vector3.up * 2.5f, seekForce, Color.yellow);
		}
		
		// A sleeping animal gets 0; a result of exactly 0 skips the turn below.
		targetRotation = animalBehaviour.IsSleeping ? 0 : CollisionAvoidance(targetVelocity);
		if(targetRotation != 0) {
			// Turn speed follows real speed between the walk and run rates; e.g. walk 2, run 6 and
			// real speed 4 give the midpoint. Lerp clamps outside that range.
			float rotSpeed = Mathf.Lerp(rotationWalkSpeed, rotationRunSpeed,(RealVelocityMagnitude - walkSpeed)/(runSpeed - walkSpeed));
			// Facing a wall turns at the full rate; otherwise the rate scales with real speed
			// clamped to 0.01–1.5, unless extraRotationMultiplier overrides it.
			eulerAngles.y = Mathf.MoveTowardsAngle(eulerAngles.y, targetRotation, Time.deltaTime * rotSpeed *(inFrontOfWall ? 1 : extraRotationMultiplier > 0 ? extraRotationMultiplier : Mathf.Clamp(RealVelocityMagnitude,0.01f, 1.5f)));
		}
		Debug.DrawRay(position + Vector3.up * 3f,Vec3.FromAngle(targetRotation) * 2, Color.black);
		
		// Movement and the depth query run only when the ground changed, steering is active or the
		// animal is still turning; otherwise depth and blend keep their last values.
		if(natureController.GroundVersion != lastGroundVersion || !finished || Mathf.Abs(RotationVelocity) > 0f){
            Move();

            NatureLib._GetDepthAndAngle(targetPosition.x, targetPosition.z, AngleDistance, altitude, eulerAngles.x, eulerAngles.y, ref depth, ref surfaceRotation);
			// On land, speed scales with the cosine of half the surface angle; e.g. 60° gives cos
			// 30° ≈ 0.87.
			movementCorrectorDueToRotation = targetPosition.y < waterLevel ? 1 : Mathf.Abs(Mathf.Cos(surfaceRotation * 0.5f * Mathf.Deg2Rad));
			float waterDepthDeltaToWaterBorders = depth - waterLevel;
			// Blend is 0 on dry ground and reaches 1 once depth lies WaterBorderMargin below the
			// lowered water level; e.g. depth 0.3 below it with margin 1 gives 1 − 0.7 = 0.3.
			swimingBlend = 1 - Mathf.Clamp01(waterDepthDeltaToWaterBorders + WaterBorderMargin);
			lastGroundVersion = natureController.GroundVersion;
		}
		// Height moves from ground depth toward swimming altitude as the blend rises.
		targetPosition.y = Mathf.Lerp(depth, swimingAltitude, swimingBlend);

		NatureLib._GetNormal(targetPosition.x, targetPosition.z, ref normal);
		// Using the ground normal as up gives the pitch and roll that would align the body with
		// the surface.
		Quaternion lookRotation = Quaternion.LookRotation(Quaternion.Euler(eulerAngles) * Vector3.forward,normal);
		Vector3 normalEulerAngles = lookRotation.eulerAngles;
		// Flyers take the queried surface rotation fully, sleepers take the normal's pitch, and
		// others take an even mix.
		float surfaceInter = isFlying ? 1 : animalBehaviour.IsSleeping ? 0 : 0.5f;
		eulerAngles.x = Mathf.MoveTowardsAngle(eulerAngles.x, Mathf.LerpAngle(Mathf.LerpAngle(normalEulerAngles.x, surfaceRotation, surfaceInter), swimingSurfaceRotation, swimingBlend), Time.deltaTime * 100);
		
		// The sign of the sideways part of targetVelocity decides which way the body leans into a
		// turn.
		float angleMomevent = trans.InverseTransformDirection(targetVelocity).x;
		// Lean grows with real speed up to MaxSpeedTilt at the average of walk and run speed; e.g.
		// walk 2 and run 6 give full lean at 4 and 7.5° at 2 with the default 15. There is no lean
		// while swimming.
		float angleMax = Mathf.Lerp(0, MaxSpeedTilt, (RealVelocityMagnitude / ((walkSpeed + runSpeed) * 0.5f)) * (IsSwiming ? 0f : 1f));
		float goalAngle = (angleMomevent < 0 ? 1 : (angleMomevent > 0 ? -1 : 0)) * angleMax;
		// Leans in at 30°/s and returns level at 10°/s.
		eulerAngles.z = Mathf.MoveTowardsAngle(eulerAngles.z, Mathf.LerpAngle(normalEulerAngles.z, goalAngle, surfaceInter), Time.deltaTime * (goalAngle == 0 ? 10 : 30));

		// Writes only on change, then updates the collision registration and the horizontal
		// arrival test.
		if(targetPosition != position){
			trans.position = targetPosition;
			position = targetPosition;
			animalInstance.UpdateCollision();
            Vector3 distance = target - position;
            distance.y = 0;
            distanceToTarget = distance.magnitude;
			finished = distanceToTarget <= DISTANCE_TO_FINISH;
		}
		if(eulerAngles != trans.eulerAngles){
			trans.eulerAngles = eulerAngles;
		}
		// Once arrived, both velocities fall to zero at 10 units per second.
		if(finished && velocityMagnitude > 0) {
			targetVelocity = Vector3.MoveTowards(targetVelocity, Vector3.zero, Time.deltaTime * 10);
			velocity = Vector3.MoveTowards(velocity, Vector3.zero, Time.deltaTime * 10);
			velocityMagnitude = velocity.magnitude;
		}
		DrawDebugLines();
	}

    /// <summary>
    /// Projects the position one second ahead along forward; if PosSafe moves that point, returns
    /// the edge normal scaled by how far the correction goes along it. Returns zero while dying.
    /// </summary>
    public Vector3 AvoidWalls() {
		Vector3 futurePos = position + forward * velocityMagnitude;
		Vector3 closestSafe = natureController.PosSafe(futurePos, radius);
		Vector3 edgeNormal = natureController.GetClosestEdgeNormal(position);
        return (closestSafe != futurePos && animalBehaviour.state != AnimalBehaviour.AnimationState.DIE) ? edgeNormal * Vector3.Dot(closestSafe - futurePos, edgeNormal) : Vector3.zero;

	}

    /// <summary>
    /// Aims at a point five collision radii behind the leader along its velocity, or along its
    /// forward when it is standing still; e.g. radius 0.5 gives 2.5 units.
    /// </summary>
    public Vector3 FollowLeader(Movement leader) {
        float leaderSightRadius = this.radius * 5;

        // calculate the defence position
        Vector3 velocity = leader.velocity;
        if(velocity == Vector3.zero) {
			velocity = leader.forward;
        }
		Vector3 defence;
        defence = leader.position - velocity.normalized * leaderSightRadius;
        Vector3 force = Arrive(defence);
		return force;
	}
	/// <summary>
	/// True when the point lies more than 1 unit off the line of the leader's forward ray.
	/// </summary>
	protected bool IsOnLeaderEyeSight(Movement leader, Vector3 position) {
		float sightLength = 2;
		float sightRadius = 1;
        Ray eyeSight = new Ray(leader.position, leader.forward * sightLength);
		return RayToPointDistance(eyeSight, position) > sightRadius;
	}
    /// <summary>
    /// Perpendicular distance from the point to the ray's line; correct because Unity's Ray stores
    /// a unit direction.
    /// </summary>
    protected float RayToPointDistance(Ray ray, Vector3 position) {
        return Vector3.Cross(ray.direction, position - ray.origin).magnitude;
    }

    /// <summary>
    /// Horizontal force toward the point with length distance / 3; e.g. 6 units away gives length
    /// 2. It is not capped by MaxSpeed.
    /// </summary>
    public Vector3 Arrive(Vector3 position) {
        Vector3 distance = position - this.position;
        distance.y = 0;
        float dist = distance.magnitude;
        Vector3 result = Vector3.zero;
        if(dist > 0)
        {
            var reductionFactor = dist / 3f;
				distance.Normalize();
				var force = distance * (reductionFactor);
				result = force;
		}
        return result;
    }

    /// <summary>
    /// Averages chase forces over prey neighbours and evade forces over predator neighbours from
    /// the last neighbour refresh; a neighbour matching both lists counts only as prey.
    /// </summary>
    public void ComputeSteeringForces(ref Vector3 chaseForce, ref Vector3 fleeForce) {
		int fleeCount = 0;
		int chaseCount = 0;
		//Iterate through each Boid
		foreach(AnimalObjectInstance other in neighbours) {
			if(other != animalInstance && other.animalGameObject != null) {
				Movement o = other.animalGameObject.Movement;
				if(o != null) {
					if(AnimalIsCategory(other, animalBehaviour.ChaseAnimalCategories)) {
						chaseForce += Chase(o);
						chaseCount++;
					} else if(AnimalIsCategory(other, animalBehaviour.FleeFromAnimalCategories)) {
						fleeForce += Evade(o);
						fleeCount++;
					}
				}
			}
		}
		if(fleeCount != 0) {
			fleeForce /= fleeCount;
		}
		if(chaseCount != 0) {
			chaseForce /= chaseCount;
		}
	}
	
	/// <summary>
	/// Rebuilds the neighbour lists and swaps the nearest of each kind to index 0. Quarry is taken
	/// only when there is none and the animal is not swimming, the prosecutor is replaced on every
	/// refresh, and a leader is chosen once and flagged as such.
	/// </summary>
	private void UpdateNeighbours() {
		checkNeighboursTime = 0f;
		neighbours.Clear();
		fleeNeighbours.Clear();
		chaseNeighbours.Clear();
		flockNeighbours.Clear();
		int closestChaseIndex = -1;
		int closestFlockIndex = -1;
		int closestFleeIndex = -1;
		float closestChaseDistance = Mathf.Infinity;
		float closestFleeDistance = Mathf.Infinity;
		float closestFlockDistance = Mathf.Infinity;
		AnimalObjectInstance other;
		// Replaces the list with animals within NeighbourRadius in the XZ plane; the distances
		// below are measured in 3D.
		neighbours = animalController.GetAnimalsInArea(Vec3.XZ(position), NeighbourRadius);
		for(int i = 0; i < neighbours.Count; i++) {
			other = neighbours[i];
			if(other != null && other != animalInstance && other.animalGameObject != null && other.animalGameObject.Movement != null) {
				float distance = Vector3.Distance(other.animalGameObject.Movement.position, position);
				if(AnimalIsCategory(other, animalBehaviour.ChaseAnimalCategories)) {
					chaseNeighbours.Add(other);
					if(distance < closestChaseDistance) {
						closestChaseIndex = chaseNeighbours.Count - 1;
						closestChaseDistance = distance;
					}
				}
				if(AnimalIsCategory(other, animalBehaviour.FleeFromAnimalCategories)) {
					fleeNeighbours.Add(other);
					if(distance < closestFleeDistance) {
						closestFleeIndex = fleeNeighbours.Count - 1;
						closestFleeDistance = distance;
					}
				}
				if(AnimalIsCategory(other, animalBehaviour.FlockAnimalCategories)) {
					flockNeighbours.Add(other);
					if(distance < closestFlockDistance) {
						closestFlockIndex = flockNeighbours.Count - 1;
						closestFlockDistance = distance;
					}
				}
			}
		}

		if(closestChaseIndex != -1) {
			MoveToHead(chaseNeighbours, closestChaseIndex);
			if(quarry == null && !IsSwiming)
				quarry = chaseNeighbours[0].animalGameObject.Movement;
		}
		if(closestFleeIndex != -1) {
			MoveToHead(fleeNeighbours, closestFleeIndex);
			prosecutor = fleeNeighbours[0].animalGameObject.Movement;
		}
		if(closestFlockIndex != -1) {
			MoveToHead(flockNeighbours, closestFlockIndex);
			if(leader == null && !isLeader) {
				leader = flockNeighbours[0].animalGameObject.Movement;
				leader.isLeader = true;
			}
		}
	}

	/// <summary>
	/// A swap, not a shift, so the order of the other entries changes.
	/// </summary>
	private void MoveToHead(List<AnimalObjectInstance> list, int index) {
		AnimalObjectInstance temp = list[index];
		list[index] = list[0];
		list[0] = temp;
	}

	/// <summary>
	/// Returns the yaw in degrees for the given direction, bent by whisker raycasts. Avoidance is
	/// skipped for flyers, when finished, or within one radius of a food target.
	/// </summary>
	private float CollisionAvoidance(Vector3 toTarget) {
		Vector2 desiredVelocity = new Vector2(toTarget.x, toTarget.z).normalized;
		float distanceToTarget2 = Vec3.Distance(position, target);
		if(!isFlying && !finished && (animalBehaviour.foodTarget == null || distanceToTarget2 > radius)) {
			// Ray length grows with real speed from 2 to 5, and the whisker spread follows it from
			// 0.2 to 0.5; e.g. speed 0.1 gives length 3.5 and spread 0.35.
			float scale = Mathf.Clamp(RealVelocityMagnitude * 35f, 2f, 5f);
			float angle = Mathf.Lerp(0.2f, 0.5f, (scale - 2) / 3f);

			// (x+y, y−x) is the direction turned 45° to the right and lengthened by √2; for
			// forward (0,1) the whiskers are (1,1) and (−1,1) times the spread.
			Vector2 rightVector = new Vector2(desiredVelocity.x + desiredVelocity.y, desiredVelocity.y - desiredVelocity.x) * angle;
			Vector2 leftVector = new Vector2(desiredVelocity.x - desiredVelocity.y, desiredVelocity.y + desiredVelocity.x) * angle;

			int layers = animalController.GetCollsionFilter(isFlying);
			// Rays are cast only every checkCollisionPeriod; the cached hits steer in between.
			checkCollisionTime += Time.deltaTime;
			if(checkCollisionTime > checkCollisionPeriod) {
				checkCollisionTime = 0;
				hit_right = Raycast(position, rightVector, layers, scale);
				hit_left = Raycast(position, leftVector, layers, scale);
				hit_forward = Raycast(position, desiredVelocity, layers, scale);
			}
			Debug.DrawRay(position, Vec2.XYZ(leftVector), hit_left ? Color.red : Color.green);
			Debug.DrawRay(position, Vec2.XYZ(rightVector), hit_right ? Color.red : Color.green);
			Debug.DrawRay(position, Vec2.XYZ(desiredVelocity), hit_forward ? Color.red : Color.green);
			// With both sides blocked, the direction is kept unless forward is also blocked, which
			// reverses it below.
			if(hit_left) {
				if(hit_right) {
				}
				else {
					if(hit_forward) {
						desiredVelocity = rightVector;
					}
					else {
						// Only direction matters for the Atan2 below, so this scale does not
						// change the heading.
						desiredVelocity = (desiredVelocity + rightVector) * angle;
					}
				}
			}
			else if(hit_right) {
				if(hit_forward) {
					// normal points to the right, and leftVector projects negatively onto it, so
					// the result is a hard 90° turn to the left.
					Vector2 normal = new Vector2(desiredVelocity.y, -desiredVelocity.x);
					desiredVelocity = Vector2.Dot(leftVector,normal) * normal.normalized;
				}
				else {
					desiredVelocity = (desiredVelocity + leftVector) * angle;
				}
			}
			else if(hit_forward) {
				desiredVelocity = lefti ? leftVector : rightVector;
			}
			inFrontOfWall = hit_left && hit_right && hit_forward;
            if (inFrontOfWall) {
                desiredVelocity = -desiredVelocity;
            }
        }
		// Atan2(x, z) gives 0 for +z and 90 for +x, which matches Unity's yaw.
		return Mathf.Atan2(desiredVelocity.x, desiredVelocity.y) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Velocity moves toward targetVelocity at 30 units/s². Speed is scaled by slope and by
	/// distance over two radii, clamped to 1, so with radius 0.5 it is halved at 0.5 from the
	/// target. The step follows the current forward, so the heading shapes the path.
	/// </summary>
	private void Move() {
		velocity = Vector3.MoveTowards(velocity, targetVelocity, Time.deltaTime * 30);

		velocityMagnitude = velocity.magnitude * movementCorrectorDueToRotation * Mathf.Lerp(0f, 1f, Vec3.Distance(target, position) / (radius * 2));
		Vector3 deltaPos = forward * velocityMagnitude * Time.deltaTime;
		deltaPos.y = 0;
		targetPosition = SolveCollisions(position + deltaPos);
		this.runDistance += deltaPos.magnitude;
	}

	/// <summary>
	/// The list lasts one frame, since LateUpdate clears it, so a flee must be requested every
	/// frame. It also restores fatigueCoeficient, which scales every Seek speed.
	/// </summary>
	public void DoFleeFrom(Vector3 position) {
		fatigueCoeficient = 1f;
		fleePositions.Add(position);
	}

	/// <summary>
	/// A hit means the whisker end is not a safe position or a masked NatureLib raycast of the
	/// given width hits something other than this animal's own instance.
	/// </summary>
	private bool Raycast(Vector3 p, Vector2 n, int filter, float eyeSightDistance) {
		float radius = animalGameObject.CollisionRadius;
		Vector2 destino = new Vector2(p.x + n.x * eyeSightDistance, p.z + n.y * eyeSightDistance);
		bool hit = !natureController.IsSafePos(destino) || NatureLib._RaycastMaskedIgnore(p.x, p.z, destino.x, destino.y, radius, filter, animalGameObject.AnimalInstance.IntPtr);
		Debug.DrawLine(p, new Vector3(destino.x, p.y, destino.y), hit ? Color.red : Color.green, 0.5f);
		return hit;
	}

	void OnDrawGizmos() {

	}

	/// <summary>
	/// Horizontal direction to the point at MaxSpeed × fatigue × deceleration. Within
	/// DecelerateDistance, speed eases by Ease.QuintEaseOut of distance over DecelerateDistance,
	/// e.g. ratio 0.5 at 1 unit with the default 2.
	/// </summary>
	private Vector3 Seek(Vector3 target, bool isDeltaMovement = false) {
		Vector3 dist = target - position;
		dist.y = 0;
		float distMagnitude = dist.magnitude;
		Vector3 result = Vector3.zero;
		if(distMagnitude > 0) {
			float velocityCorrector;
			if(isDeltaMovement) {
                Vector3 d = this.target - position;
                d.y = 0;
                velocityCorrector = d.magnitude;
            } else {
				velocityCorrector = distMagnitude;
			}
			float decelerate = 1;
			if(velocityCorrector < DecelerateDistance) {
				decelerate = Ease.QuintEaseOut(velocityCorrector / DecelerateDistance, 0, 1, 1);
			} 
			result = (dist / distMagnitude) * MaxSpeed * fatigueCoeficient * decelerate;
		}
		return result;
	}

	/// <summary>
	/// Aims 2 units ahead along velocity, or forward when not moving, plus Vec3.FromAngle of an
	/// angle that drifts by a random step in [−2.5, 2.5] per call.
	/// </summary>
	private Vector3 DoWander() {
		Vector3 circlePos = (this.RealVelocityMagnitude == 0 ? forward : velocity).normalized * 2;
		wanderAngle += 5f * UnityEngine.Random.Range(-0.5f,0.5f);
		return position + circlePos + Vec3.FromAngle(wanderAngle);
	}


	private Vector3 Flee(Vector3 target) {
		return -Seek(target);
	}

	/// <summary>
	/// Leads the quarry by T = distance / MaxSpeed seconds; e.g. 10 units at speed 5 seeks where it
	/// will be in 2 seconds.
	/// </summary>
	private Vector3 Chase(Movement target) {
		Vector3 targetPos = target.position;
		float T = Vector3.Distance(targetPos, position) / MaxSpeed;
        Vector3 FuturePos = targetPos + target.velocity * T;
        return Seek(FuturePos);
	}
	/// <summary>
	/// Uses the normalized velocity, so the prediction moves T units along the pursuer's heading
	/// whatever its speed, then flees that point.
	/// </summary>
	private Vector3 Evade(Movement target) {
		Vector3 targetPos = target.position;
		float T = Vector3.Distance(targetPos, position) / MaxSpeed;
		Vector3 FuturePos = targetPos + target.velocity.normalized * T;
		return Flee(FuturePos);
	}
	/// <summary>
	/// True when the animal's category is in the given enum bit mask.
	/// </summary>
	protected bool AnimalIsCategory(AnimalObjectInstance animal, int category) {
		return EnumMaskAttribute.EnumInMaskedAttribute((int)animal.animalGameObject.AnimalCategory, category);
	}
	/// <summary>
	/// Recomputes only every computeFlockPeriod seconds and returns the cached steering in between.
	/// Alignment is the mean neighbour velocity, cohesion points at the flock centre, and
	/// separation is the negated mean offset. Each is normalized before weighting.
	/// </summary>
	protected Vector3 ComputeFlock(float alignmentWeight = 1 / 2f, float cohesionWeight = 1 / 10f, float separationWeight = 2 / 5f) {
		computeFlockTime += Time.deltaTime;
		if(computeFlockTime > computeFlockPeriod) {
			computeFlockTime = 0;
			Vector3 avgVelocity = Vector3.zero;
			alignmentForce = Vector3.zero;
			separationForce = Vector3.zero;
			flockPosition = Vector3.zero;
			int count = 0;
			
			for(int i = 0; i < neighbours.Count; i++) {
				AnimalObjectInstance neighbour = neighbours[i];
				if(neighbour.animalGameObject != null && neighbour != animalInstance && AnimalIsCategory(neighbour, animalBehaviour.FlockAnimalCategories)) {
					if(neighbour.animalGameObject.Movement != null) {
						Movement movement = neighbour.animalGameObject.Movement;
						avgVelocity += movement.target;
						alignmentForce += movement.velocity;
						Vector3 groupPoint = neighbour.animalGameObject.Movement.position;
						flockPosition += groupPoint;
						separationForce += groupPoint - position;
						count++;
					}
				}
			}
			// With no flock neighbours, alignment, separation and flockPosition stay zero, which
			// turns off the groupalPlay pull in Update, and cohesionForce keeps its previous
			// value.
			if(count != 0) {

				avgVelocity /= count;
				alignmentForce /= count;
				flockPosition /= count;

				cohesionForce = flockPosition - this.position;
				separationForce /= -count;
			}
			flockSteering = alignmentWeight * alignmentForce.normalized + cohesionWeight * cohesionForce.normalized + separationWeight * separationForce.normalized;
		}

		return flockSteering;
	}

	public void IgnoreFollowLeader() {
		followLeader = false;
	}

	public void DoFollowLeader() {
		followLeader = true;
	}

	/// <summary>
	/// Measures what actually happened this frame: horizontal speed and yaw rate from the previous
	/// values, which the next Update uses for turning, tilt and ray length.
	/// </summary>
	void LateUpdate() {
		forward = trans.forward;
		position = trans.position;
		movementVector = position - previousPosition;
		Vector3 movementXZ = movementVector;
		movementXZ.y = 0;
		movement = movementXZ.magnitude;
		RealVelocityMagnitude = movement / Time.deltaTime;
		RotationVelocity = (eulerAngles.y - previousRotation.y) / Time.deltaTime;
		previousRotation = eulerAngles;
		// A raised altitude eases back to StandingAltitude at 2 units per second.
		altitude = Mathf.MoveTowards(altitude, StandingAltitude, Time.deltaTime * 2);
		fleePositions.Clear();
		previousPosition = position;
	}

	/// <summary>
	/// Turns the yaw by at most speed degrees toward the horizontal direction and commits it as
	/// both target and current yaw; Update writes it to the transform.
	/// </summary>
	public void LookAt(Vector3 target, float speed) {
		Vector3 directionXZ = target - position;
		directionXZ.y = 0;
		Quaternion targetRotation = Quaternion.LookRotation(directionXZ, Vector3.up);
		this.targetRotation = Quaternion.RotateTowards(Quaternion.Euler(eulerAngles), targetRotation, speed).eulerAngles.y;
		eulerAngles.y = this.targetRotation;
	}
	/// <summary>
	/// Rotates all axes by at most speed degrees and writes the transform immediately.
	/// </summary>
	public void RotateTowards(Quaternion target, float speed) {
		eulerAngles = Quaternion.RotateTowards(Quaternion.Euler(eulerAngles), target, speed).eulerAngles;
		trans.eulerAngles = eulerAngles;
	}
    /// <summary>
    /// Steps by up to speed units while keeping the current height, and stops all velocity. It
    /// resets previousPosition so LateUpdate measures no movement from this step.
    /// </summary>
    public void MoveTowards(Vector3 target, float speed)
    {
        float prevY = position.y;
		position = Vector3.MoveTowards(position, target, speed);
        position.y = prevY;
        trans.position = position;
		targetPosition = position;
		targetVelocity = Vector3.zero;
        velocity = Vector3.zero;
		previousPosition = position;
    }

    /// <summary>
    /// Pushes the proposed XZ position out of overlapping colliders to touching distance, then
    /// clamps it to safe terrain. E.g. another at (0,0) with radius 1 and own radius 0.5 moves a
    /// point at (0.5,0) to (1.5,0). Height is passed through unchanged.
    /// </summary>
    private Vector3 SolveCollisions(Vector3 position) {
		Vector2 pos = Vec3.XZ(position);
		solveCollisionTime += Time.deltaTime;
		if(solveCollisionTime >= solveCollisionsPeriod) {
			solveCollisionTime = 0;
			// A single hit leaves the position unpushed; the results are read from NatureLib's
			// collision register, filled by the call below.
			int count = animalController.TestAllCollisions(pos, radius, isFlying);
			if(count > 1) {
				NatureLib.GetCollisionRegister();
				for(int i = 0; i < count; i++) {
					CollisionRefObject other = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[i]);
					if(other != null && other != animalInstance) {
						float otherRadius = other.CollisionRadius;
						Vector2 otherCollisionPosition = other.CollisionPosition;
						AnimalObjectInstance otherAnimal = other as AnimalObjectInstance;
						// Birds are the evasive kind: they step aside, so walkers are not pushed off them.
						if(!isFlying && (otherAnimal == null || otherAnimal.animalGameObject.AnimalCategory != AnimalCategory.Bird)) {
							animalBehaviour.OnCollision(other);
							pos = otherCollisionPosition + (pos - otherCollisionPosition).normalized * (otherRadius + radius);
						}
					}
				}
			}
		}
		pos = natureController.PosSafe2D(pos, radius);
		position.x = pos.x;
		position.z = pos.y;
		return position;
	}

	/// <summary>
	/// Editor-only visual aids: goal, target velocity and forward, plus lines to the prosecutor,
	/// leader and quarry.
	/// </summary>
	void DrawDebugLines() {
		Debug.DrawRay(target, Vector3.up * 10, Color.magenta);
		Debug.DrawLine(transform.position + Vector3.up, target, Color.magenta);
		Debug.DrawRay(trans.position + Vector3.up * 3, targetVelocity, Color.green);
		Debug.DrawRay(trans.position + Vector3.up * 3, trans.forward, Color.red);
		if(prosecutor != null && prosecutor.animalGameObject != null) {
			Debug.DrawLine(trans.position + Vector3.up * 4, prosecutor.position + Vector3.up, Color.red);
		}
		if(leader != null && leader.animalGameObject != null) {
			Debug.DrawLine(trans.position + Vector3.up * 4, leader.position + Vector3.up, Color.green);
		}
		if(quarry != null && quarry.animalGameObject != null) {
			Debug.DrawLine(trans.position + Vector3.up * 4, quarry.position + Vector3.up, Color.yellow);
		}
	}
	/// <summary>
	/// Clears all neighbour lists when the object is destroyed.
	/// </summary>
	void OnDestroy() {
		neighbours.Clear();
		fleeNeighbours.Clear();
		flockNeighbours.Clear();
		chaseNeighbours.Clear();
	}
}
