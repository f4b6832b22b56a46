/*
 * Adjusts an animal's skeleton procedurally after animation has posed it each frame. Start
 * collects the head, tail, limb and mouth bones into a list for random picks. LateUpdate first
 * runs FixBones, which tilts limbs, head and tail by the ground slope and updates rotationBlend.
 * Only in zoom view, and only when the mesh passes the camera's cull test, does it then run
 * LookAtFood, which turns the top head bone toward food, the camera or the flock. LookAtFood must
 * run after FixBones because it reads the rotationBlend that FixBones has just updated.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class Bones : MonoBehaviour 
{
	public float MaxVerticalHeadRotation = 45;
	public float MaxHorizontalHeadRotation = 15;
	/// <summary>
	/// Surface rotation in degrees at which the limb strength and the head and tail mapping reach
	/// their limits; steeper slopes are treated as this value.
	/// </summary>
	private float MAX_SURFACE_ROTATION = 40;

	public Transform HeadBone;
	public Transform TopHeadBone;
	public Transform TailBone;
	public Transform MouthBone;
	public Transform NoseBone;
	public Transform ThinkBubbleBone;

	public TerrestrialBehaviour terrestrial;
	public Movement movement;
	public Renderer meshRenderer;

	public float NeckForwardAngleCorrector;

	private Transform trans;

	private bool rendering;

	private CameraController cameraController;
	private NatureController natureController;

	public Transform [] extremities;
	private float[] originalRotations;
	
	public Vector2 HeadBoneClamping;
	public Vector2 TailBoneClamping;

	/// <summary>
	/// Last z angle written to the head bone. FixBones compares against it so it writes only on a
	/// change.
	/// </summary>
	private float headRotation;
	private float tailRotation;
	
	/// <summary>
	/// Holds Transforms only; GetRandomDrippleTransform casts entries back to Transform.
	/// </summary>
	private ArrayList drippleBonesList;

	// zoom animations vars

	public Transform [] Paws;
	private Quaternion lookAtFoodRotation;
	/// <summary>
	/// runningMultiplier and swimingMultiplier ease between 1 (full slope effect) and 0 (none) at
	/// one unit per second.
	/// </summary>
	private float runningMultiplier = 1;
	private float swimingMultiplier = 0;
	private float rotationBlend = 1;
	private float currentAnimationPriorityBlend = 0;
	/// <summary>
	/// target is the smoothed look point kept between frames, toTarget the smoothed look direction,
	/// and toTargetClamped that direction after the angle limits.
	/// </summary>
	private Vector3 target = Vector3.zero, toTarget = Vector3.zero, toTargetClamped = Vector3.zero;
	private Quaternion lookAtTargetHead = Quaternion.identity, lookAtTargetNeck = Quaternion.identity;
	/// <summary>
	/// Closeness of the current look target, from 0 (far) to 1 (beside the animal), smoothed over
	/// time.
	/// </summary>
	private float distanceBlend = 0;
	
	// Use this for initialization
	public void Start ()
	{		
		// crea la lista para las gotas de agua;
		drippleBonesList = new ArrayList();
		
		// guarda las rotaciones originales de los huesos y los añade a la lista para las gotas
		if (HeadBone != null)
		{
			// Seeds the cached angle with the bone's starting pose.
			headRotation = HeadBone.localEulerAngles.z;
			drippleBonesList.Add(HeadBone);
		}
		
		if (TailBone != null)
		{
			tailRotation = TailBone.localEulerAngles.z;
			drippleBonesList.Add(TailBone);
		}
		
		// guarda las rotaciones originales de las extremidades y los añade a la lista para las gotas
		originalRotations = new float[extremities.Length];
		for (int i = 0; i < extremities.Length; i++)
		{
			originalRotations[i] = extremities[i].localEulerAngles.z;
			drippleBonesList.Add(extremities[i]);
		}
		
		if (MouthBone != null)
		{
			drippleBonesList.Add(MouthBone);
		}

		// cameracontroller para saber si visualizar la mesh o no
		cameraController = CameraController.Instance;
		natureController = NatureController.Instance;
		
		trans = transform;
	}

	/// <summary>
	/// Runs in LateUpdate so these offsets land on top of the pose the animation has just set.
	/// </summary>
	public void LateUpdate()
	{
		// no natureController will be available from the CDFBuilder
		if (natureController == null)
		{
			return;
		}
		
		// check if we are visible
		if (natureController.ViewMode == NatureViewMode.ZoomView)

		// draw bones
		{
			// When the zoomed-in mesh is off camera, both bone passes are skipped for that frame.
			Bounds bounds = meshRenderer.bounds;
			if (cameraController.MainCullableCamera.CullTestBounds(ref bounds))
			{
				FixBones();
				LookAtFood(rotationBlend);
			}
		}
		else
		{
			// Outside zoom view only the slope pass runs. The head look-at is skipped.
			FixBones();
		}
	}

	/// <summary>
	/// Adapta los huesos según la cabeza y la cola, dejan de funcionar si se mueven las mallas por el exterior
	/// </summary>
	public void FixBones()
	{
		// swiming multiplier
		swimingMultiplier = Mathf.MoveTowards(swimingMultiplier, (terrestrial.swiming || terrestrial.state == AnimalBehaviour.AnimationState.SLEEP) ? 0 : 1, Time.deltaTime);
		runningMultiplier = Mathf.MoveTowards(runningMultiplier, (terrestrial.running ? 0 : 1), Time.deltaTime);


		// extremidades
		float mappedSurfaceRotation =  swimingMultiplier * movement.surfaceRotation;
		float surfaceRotAbs = Mathf.Abs(mappedSurfaceRotation);
		// Example: a surface rotation of 20 gives 20/40 = 0.5, so strength is Lerp(0, 0.85, 0.5) =
		// 0.425, and each limb's z drops by 20 × 0.425 = 8.5 degrees. Lerp clamps, so slopes above
		// 40 cap strength at 0.85.
		float strength = Mathf.Lerp(0, 0.85f, surfaceRotAbs / MAX_SURFACE_ROTATION) * runningMultiplier;

		if (strength > 0)
		{
			for (int i = 0; i < extremities.Length; i++)
			{
				Transform t = extremities[i];
				Vector3 euler = t.localEulerAngles;
				// Subtracts from the limb's current angle rather than a stored base, so the offset
				// builds on whatever pose the animation left this frame.
				euler.z -= mappedSurfaceRotation * strength;
				t.localEulerAngles = euler;
			}
		}

		// is eating
		bool isEating = terrestrial.terrestrialState == TerrestrialBehaviour.TerrestrialState.EAT && !terrestrial.eating;
		// The head stops following the slope (rotationBlend goes to 0) while swimming, or while
		// there is a food target or the animal sleeps, unless it is in the EAT state and not yet
		// eating.
		bool isLookingObj = terrestrial.swiming || ((terrestrial.foodTarget != null || terrestrial.state == AnimalBehaviour.AnimationState.SLEEP) && !isEating);
		rotationBlend = Mathf.MoveTowards(rotationBlend, isLookingObj ? 0 : 1, Time.deltaTime);

		// rotar cabeza
		if (HeadBone != null && rotationBlend > 0)
		{
			Vector3 re = HeadBone.localEulerAngles;
			// Example: with clamping (-10, 10) and a slope of 20, LerpAngle returns 5, so the
			// head's z rises by 5 × rotationBlend.
			float target = re.z + LerpAngle(HeadBoneClamping.x, HeadBoneClamping.y, mappedSurfaceRotation) * rotationBlend;

			if (headRotation != target)
			{
				headRotation = target;
				re.z = headRotation;
				HeadBone.localEulerAngles = re;
			}

		}

		if (TailBone != null && rotationBlend > 0)
		{
			Vector3 te = TailBone.localEulerAngles;
			float target = te.z + LerpAngle(TailBoneClamping.x, TailBoneClamping.y, mappedSurfaceRotation) * rotationBlend;

			if (target != tailRotation)
			{
				tailRotation = target;
				te.z = tailRotation;
				TailBone.localEulerAngles = te;
			}
		}
	}

	public void LookAtFood(float rotationBlend)
	{
		// True only in the EAT state, before eating starts, while the look-around animation plays.
		bool lookAtFood = terrestrial.terrestrialState == TerrestrialBehaviour.TerrestrialState.EAT && !terrestrial.eating && terrestrial.activeAnimationName == terrestrial.lookAroundAnimationName;

		Transform cam = cameraController.MainCamera.transform;
		// 1 cuando está al lado, 0 está lejos
		float distance = 1;
		// lo que visualizar
		Vector3 target = Vector3.zero;
		// Picks a target in priority order. Food comes first, with closeness scaled over 20 units.
		// Next is the camera, when it is within 7 units and the animal faces toward it (negative z
		// in camera space). Last is the flock position, when the animal is nearly stopped.
		// Example: food 5 units away gives 1 - 5/20 = 0.75.
		if (terrestrial.foodTarget != null)
		{
			target = terrestrial.foodTarget.transform.position;
			distance = 1 - (Vector3.Distance(target, movement.position) / 20);
		}
		else
		{
			if (Vector3.Distance(cam.position, trans.position) < 7 && cameraController.MainCamera.transform.InverseTransformDirection(movement.forward).z < 0)
			{
				target = cam.position;
				distance = 1 - (Vector3.Distance(target, movement.position) / 7);
			}
			else if (terrestrial.movement.RealVelocityMagnitude < 0.5f)
			{
				target = terrestrial.movement.flockPosition;
				distance = 1 - (Vector3.Distance(target, movement.position) / 7);
			}
		}
		
		// Clamping keeps far targets, where closeness goes negative, at 0.
		distanceBlend = Mathf.MoveTowards(distanceBlend, Mathf.Clamp01(distance), Time.deltaTime);
		
		// no mirar si estamos en la otra dirección
		bool targetBackwards = Vector3.Dot(target - movement.position, movement.forward) < 0;
		if (lookAtFood && targetBackwards)
		{
			lookAtFood = false;
		}
		
		// A target behind the animal is dropped, so the fallback point ahead is used below.
		if (targetBackwards)
		{
			target = Vector3.zero;
		}

		// miramos al frente
		Vector3 lookAtFront = movement.position - TopHeadBone.right * 2f ;
		lookAtFront.y = TopHeadBone.position.y;

		// si el vector es vacío, debemos mirar la posición destino adelantado
		if (this.target == Vector3.zero)
		{
			this.target = lookAtFront;
		}

		// calculamos el nuevo target 
		target = target == Vector3.zero ? lookAtFront : target;
		// Puts the target on a 2-unit sphere around the head, so the Slerp below moves between
		// points at the same distance.
		target = TopHeadBone.position + (target - TopHeadBone.position).normalized * 2f;
		this.target = Vector3.Slerp(this.target, target, Time.deltaTime * 10);

		currentAnimationPriorityBlend = Mathf.MoveTowards(currentAnimationPriorityBlend, lookAtFood ? 0.5f : 1f, Time.deltaTime * 10f);

		// Example: distanceBlend 0.75, rotationBlend 1, animation blend 0.6 and priority 0.5 give
		// 0.75 × (1 - 0.3) = 0.525.
		float localBlend = distanceBlend * rotationBlend * (1 - terrestrial.currentAnimationBlend * currentAnimationPriorityBlend);

		// Turns by at most deltaTime × 10 radians, and the length changes by at most deltaTime per
		// frame, so the starting zero vector grows toward unit length.
		toTarget = Vector3.RotateTowards(toTarget, (this.target - TopHeadBone.position).normalized, Time.deltaTime * 10, Time.deltaTime);

		if (localBlend > 0)
		{
			toTargetClamped = AngleClamp(toTarget, trans.forward, new Vector2(MaxHorizontalHeadRotation, MaxVerticalHeadRotation));

			// A zero vector has no direction for LookRotation.
			if (toTargetClamped != Vector3.zero)
			{
				Quaternion finalRotation = Quaternion.LookRotation(toTargetClamped, Vector3.up);
				// miramos con la cabeza
				if (TopHeadBone != null)
				{
					// Re-expresses the look rotation in the bone's axis layout. It yaws 90
					// degrees, rolls by the neck correction, and then re-applies the bone's
					// animated local x angle.
					Quaternion r = Quaternion.AngleAxis(90, finalRotation * Vector3.up) * finalRotation; 
					r = Quaternion.AngleAxis(NeckForwardAngleCorrector, r * Vector3.forward) * r;
					r = Quaternion.AngleAxis(TopHeadBone.localEulerAngles.x, r * Vector3.right) * r;

					lookAtTargetHead = Quaternion.Slerp(lookAtTargetHead, r, Time.deltaTime * 10);
					// There are two stages of smoothing. The cached head rotation eases toward r,
					// and localBlend then mixes it with the animated pose.
					TopHeadBone.rotation = Quaternion.Slerp(TopHeadBone.rotation, lookAtTargetHead, localBlend);
				}
			}
		}
	}

	/// <summary>
	/// Needs Start to have filled the list. The int Random.Range excludes the upper bound, and an
	/// empty list throws.
	/// </summary>
	public Transform GetRandomDrippleTransform()
	{
		return drippleBonesList[Random.Range(0, drippleBonesList.Count)] as Transform;
	}

	/// <summary>
	/// Limits a direction to within horizVertical.x degrees of yaw and horizVertical.y degrees of
	/// pitch from forward, then rebuilds it. Example: with limits (15, 45), a level target 30
	/// degrees to the right comes back as forward yawed 15 degrees right.
	/// </summary>
	Vector3 AngleClamp(Vector3 target, Vector3 forward, Vector2 horizVertical)
	{
		// clamp horizontal
		Vector3 horizontalTarget = target;
		horizontalTarget.y = forward.y;
		Vector3 horzRight = Quaternion.Euler(0, 90, 0) * forward;
		
		float horizAngle = Vector3.Angle(horizontalTarget, forward);
		horizAngle = Mathf.Clamp(horizAngle, 0, horizVertical.x);
		
		// Vector3.Angle is never negative, so the side is found from the dot product with the
		// yawed right axis.
		if (Vector3.Dot(horizontalTarget, horzRight) < 0)
		{
			horizAngle *= -1;
		}
		
		// clamp vertical
		Vector3 verticalTarget = forward;
		verticalTarget.x = target.x;
		verticalTarget.z = target.z;
		
		float vertAngle = Vector3.Angle(verticalTarget, target);
		vertAngle = Mathf.Clamp(vertAngle, 0, horizVertical.y);
		
		Vector3 vertAngleDirection = Vector3.Cross(forward, horzRight);
		
		if (Vector3.Dot(target, vertAngleDirection) > 0)
		{
			vertAngle *= -1;
		}
		
		return Quaternion.Euler(0, horizAngle, 0) * Quaternion.AngleAxis(vertAngle, horzRight)  * forward;
	}
	
	/// <summary>
	/// Maps an angle in -40..40 to 0..1 and lerps between min and max: -40 gives min, 0 gives the
	/// midpoint and 40 gives max.
	/// </summary>
	float LerpAngle(float min, float max, float angle)
	{
		angle = Mathf.Clamp(angle, -MAX_SURFACE_ROTATION, MAX_SURFACE_ROTATION) + MAX_SURFACE_ROTATION;
		return Mathf.Lerp(min, max, angle / (2 * MAX_SURFACE_ROTATION));
	}
}
