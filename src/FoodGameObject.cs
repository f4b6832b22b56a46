using System;
using UnityEngine;

/// <summary>
/// One piece of food. It either grows beside a plant (InitGrow) or is dragged out of a food box by
/// the finger (InitDrag); tapped when grown, or let go while dragged, it drops to the ground, where
/// animals find it through its Food collision, chew it (AnimateChew) and finish it (FinishEating).
/// KillMe makes it shrink away; brought back over its box (Release), it shrinks away into the box.
/// </summary>
public class FoodGameObject : MonoBehaviour
{
	public FoodCategory FoodCategory;
	public float Radius = 0.3f;
	public bool WaterFood;
	public float MinWaterDepth = 1f;
	/// <summary>
	/// Offset from the food's position to the point the mouth holds while chewing.
	/// </summary>
	public Vector3 EatOffset;
	public Color EatColor = Color.white;

	const float GROW_TIME = 1f;
	/// <summary>
	/// Dragged food hangs this high over the ground under the finger.
	/// </summary>
	const float DRAG_HEIGHT = 1.5f;
	const float GRAVITY = 20f;
	const float DIE_TIME = 0.5f;
	const float SHAKE_TIME = 0.5f;

	[HideInInspector]
	public SubFoilageHabitat OriginHabitat;
	[HideInInspector]
	public TerrestrialBehaviour Eater;
	[HideInInspector]
	public Vector2 TouchPos;

	private static NatureLib.CollisionConfig foodConfig = new NatureLib.CollisionConfig { mask = CollisionMask.Food };

	private FoodState state = FoodState.Grow;
	private Transform trans;
	private Vector3 fullScale;
	private float growth;
	private float chewed;
	private float fallSpeed;
	private float dieTimer;
	private float shakeTimer;
	private Vector3 shakeCenter;
	private FoodCollsionObject collision;
	private bool backToBox;
	private NatureController nc;

	public bool Feedable
	{
		get { return state == FoodState.Droped || (state == FoodState.Grow && growth >= 1); }
	}

	public bool Dying
	{
		get { return state == FoodState.Absorbing; }
	}

	public bool DropedFish
	{
		get { return FoodCategory == FoodCategory.Fish && state == FoodState.Droped; }
	}

	public Vector3 EatingPosition
	{
		get { return trans.position; }
	}

	void Awake()
	{
		trans = transform;
		fullScale = trans.localScale;
		nc = NatureController.Instance;
	}

	public bool IsDroped()
	{
		return state == FoodState.Droped;
	}

	/// <summary>
	/// Starts growing from nothing where SpawnFood put it: on the ground, or at the surface for
	/// water food.
	/// </summary>
	public void InitGrow(BioSphere bs)
	{
		state = FoodState.Grow;
		growth = 0;
		trans.localScale = Vector3.zero;
		Vector3 p = trans.position;
		p.y = WaterFood ? nc.WaterLevel : NatureLib.GetDepth(Vec2.XZ(p));
		trans.position = p;
		PlaceCollision();
	}

	/// <summary>
	/// Fresh out of a food box: full size, following the finger until let go.
	/// </summary>
	public void InitDrag()
	{
		state = FoodState.Draging;
		growth = 1;
		trans.localScale = fullScale;
	}

	/// <summary>
	/// Follows the finger over the map; a null touch ends the drag and the food drops.
	/// </summary>
	public void Continue(STTouch touch)
	{
		if (state != FoodState.Draging)
		{
			return;
		}
		if (touch == null)
		{
			Drop();
			return;
		}
		TouchPos = touch.Position;
		Vector3 mapPos = ToolController.Instance.ScreenToMapPosSafe(TouchPos, Radius);
		if (mapPos != Vector3.zero)
		{
			mapPos.y = Mathf.Max(mapPos.y, nc.WaterLevel) + DRAG_HEIGHT;
			trans.position = mapPos;
		}
	}

	/// <summary>
	/// Brought back over its box: the food is absorbed and, once gone, the box has it back.
	/// </summary>
	public void Release()
	{
		if (state == FoodState.Draging)
		{
			backToBox = true;
			KillMe();
		}
	}

	/// <summary>
	/// A tap on grown food picks it off its plant and lets it fall.
	/// </summary>
	public void OnTouchRelease(STTouch touch)
	{
		if (state != FoodState.Grow || growth < 1)
		{
			return;
		}
		if (WaterFood)
		{
			PickWaterFoodEffect.Instance.Fire(trans.position);
		}
		else
		{
			PickFoodEffect.Instance.Fire(trans.position);
		}
		RemoveCollision();
		trans.position += Vector3.up * DRAG_HEIGHT;
		Drop();
	}

	void Drop()
	{
		state = FoodState.Droping;
		fallSpeed = 0;
	}

	public void AnimateChew(float t, bool loving)
	{
		// An effect for the first bite and each further quarter of the meal.
		if (chewed == 0 || Mathf.Floor(t * 4) > Mathf.Floor(chewed * 4))
		{
			if (loving)
			{
				EatIntenceEffect.Instance.Fire(trans.position, EatColor);
			}
			else
			{
				EatEffect.Instance.Fire(trans.position, EatColor);
			}
		}
		chewed = Mathf.Max(chewed, Mathf.Max(t, 0.001f));
		trans.localScale = fullScale * (1 - t);
	}

	public void DoShake()
	{
		shakeTimer = SHAKE_TIME;
		shakeCenter = trans.position;
	}

	/// <summary>
	/// The eater is done: chewed food is gone, untouched food is free for the next animal.
	/// </summary>
	public void FinishEating()
	{
		if (chewed > 0)
		{
			RemoveMe();
		}
		else
		{
			Eater = null;
		}
	}

	public void KillMe()
	{
		if (state == FoodState.Absorbing)
		{
			return;
		}
		state = FoodState.Absorbing;
		dieTimer = DIE_TIME;
		RemoveCollision();
	}

	void Update()
	{
		switch (state)
		{
		case FoodState.Grow:
			if (growth < 1)
			{
				growth = Mathf.Min(1, growth + Time.deltaTime / GROW_TIME);
				trans.localScale = fullScale * growth;
				if (growth >= 1)
				{
					FoodGlow.Instance.Fire(trans.position);
				}
			}
			break;
		case FoodState.Droping:
			Vector3 p = trans.position;
			float ground = Mathf.Max(NatureLib.GetDepth(Vec2.XZ(p)), nc.WaterLevel);
			fallSpeed += GRAVITY * Time.deltaTime;
			p.y -= fallSpeed * Time.deltaTime;
			if (p.y <= ground)
			{
				p.y = ground;
				trans.position = p;
				Land(p);
				break;
			}
			trans.position = p;
			break;
		case FoodState.Droped:
			if (shakeTimer > 0)
			{
				shakeTimer -= Time.deltaTime;
				float s = shakeTimer > 0 ? 0.05f : 0;
				trans.position = shakeCenter + new Vector3(UnityEngine.Random.Range(-s, s), 0, UnityEngine.Random.Range(-s, s));
			}
			break;
		case FoodState.Absorbing:
			dieTimer -= Time.deltaTime;
			trans.localScale = fullScale * Mathf.Clamp01(dieTimer / DIE_TIME);
			if (dieTimer <= 0)
			{
				if (backToBox)
				{
					FoodInventoryController.Instance.Add(FoodCategory);
				}
				RemoveMe();
			}
			break;
		}
	}

	void Land(Vector3 p)
	{
		state = FoodState.Droped;
		if (NatureLib.GetDepth(Vec2.XZ(p)) < nc.WaterLevel)
		{
			WaterRingEffect.Instance.MarkAtPos(p);
		}
		else
		{
			DropFoodEffect.Instance.Fire(p);
		}
		PlaceCollision();
		SubFoilageController.Instance.CheckFoodAmount();
	}

	void PlaceCollision()
	{
		RemoveCollision();
		Vector2 pos = nc.PosSafe2D(Vec2.XZ(trans.position), Radius);
		IntPtr ptr;
		NatureLib.PlaceCollision(pos, Radius, out ptr, ref foodConfig);
		collision = new FoodCollsionObject(this, ptr, pos);
	}

	void RemoveCollision()
	{
		if (collision != null)
		{
			collision.Destroy();
			collision = null;
		}
	}

	void RemoveMe()
	{
		RemoveCollision();
		state = FoodState.Absorbing;
		SubFoilageController.Instance.RemoveFood(this);
		Destroy(gameObject);
	}
}
