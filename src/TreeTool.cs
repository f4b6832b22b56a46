/*
 * Plants and grows trees under a held touch. Each Begin or Continue call first grows existing
 * trees of the current brush near the touch. Then, once the place timer has run out, it plants one
 * random tree of the brush near the brush circle's edge. If that spot is under water, it shows
 * splashes instead of planting. A successful plant restarts the timer, which throttles planting
 * while growth still runs on every call.
 */
using UnityEngine;

public class TreeTool : NatureTool
{
	public int DefaultBrush;

	[HideInInspector]
	public TreeBrush[] TreeBrushes;

	private TreeBrush currentTreeBrush;

	private float placeTimer;

	private Vector2 lastPos;

	public float MaxStrength = 4f;

	public float PushStrength = 3f;

	public float MaxMoveDist = 2f;

	private float toolStrength;

	private Vector3 lastMapPos;

	public bool AllowStillGrowth = true;

	public float StrengthLerp = 10f;

	public float SmallScreenGrowRadiusMultiplyer = 3.5f;

	public float SmallScreenDelayMultiplyer = 0.8f;

	public DeviceLockFilter SmallScreenFilter;

	private TreeController treeController;

	private SASource growLoop;

	private SASource waterLoop;

	private void Start()
	{
		base.Start();
		treeController = TreeController.Instance;
		TreeBrushes = treeController.treeBrushes;
	}

	public override void Selected(bool selectedByUser = true)
	{
		if (currentTreeBrush == null)
		{
			currentTreeBrush = TreeBrushes[DefaultBrush];
		}
		if (selectedByUser)
		{
			SimplyAudio.Instance.PlayEffect(AudioHub.Instance.SelectTreeTool);
		}
	}

	public void SelectBrush(TreeCategory tree)
	{
		// The category value is used as an array index, so TreeBrushes must be ordered by
		// TreeCategory. None or an out-of-range value keeps the current brush but still plays the
		// select sound.
		if (tree != TreeCategory.None && (int)tree < TreeBrushes.Length)
		{
			currentTreeBrush = TreeBrushes[(int)tree];
		}
		SimplyAudio.Instance.PlayEffect(AudioHub.Instance.SelectTreeType);
	}

	public TreeCategory SelectedBrush
	{
		get
		{
			return currentTreeBrush.BrushId;
		}
	}

	public override void Unselected()
	{
		GuiController.Instance.HideTreeBar();
	}

	public override void Begin(STTouch touch)
	{
		toolStrength = PushStrength;
		placeTimer = 0f;
		PlaceTree(touch);
		GuiController.Instance.HideTreeBar();
	}

	public override void Continue(STTouch touch)
	{
		PlaceTree(touch);
	}

	public override void End()
	{
	}

	private void PlaceTree(STTouch touch)
	{
		Vector3 mapPos = toolController.ScreenToMapPosSafe(touch.Position);
		if (mapPos == Vector3.zero)
		{
			return;
		}
		Vector3 move = mapPos - lastMapPos;
		// Strength falls as the touch moves faster. For example, with MaxMoveDist 2 and
		// MaxStrength 4, a move of 1.5 gives 0.5 × 4 = 2, and any move of 2 or more gives 0.
		float targetStrength = Mathf.Clamp01(MaxMoveDist - move.magnitude) * MaxStrength;
		lastMapPos = mapPos;
		if (!AllowStillGrowth && move.magnitude < 0.001f)
		{
			targetStrength = 0f;
		}
		float radiusMultiplier = (SmallScreenFilter.Passed ? SmallScreenGrowRadiusMultiplyer : 1f);
		// The search radius is multiplied by SmallScreenGrowRadiusMultiplyer when
		// SmallScreenFilter passes; the planting distance below uses the plain BrushRadius.
		int hitCount = NatureLib.TestAllCollisionsMasked(new Vector2(mapPos.x, mapPos.z), currentTreeBrush.BrushRadius * radiusMultiplier, CollisionMask.Tree);
		if (hitCount != 0)
		{
			NatureLib.GetCollisionRegister();
			for (int i = 0; i < hitCount; i++)
			{
				TreeObjectInstance tree = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[i]) as TreeObjectInstance;
				// Skips hits that are not tree instances or whose master object's category is not
				// Tree.
				if (tree == null || tree.MasterObject.Category != NatureObjectCategory.Tree)
				{
					continue;
				}
				// Only trees planted with the current brush grow, and animals spawn at the touch
				// point each time Grow returns true.
				if (tree.OriginTreeBrush == currentTreeBrush && tree.Grow())
				{
					BioGrid.Instance.SpawnAnimals(mapPos, currentTreeBrush.animalPopulation);
				}
			}
		}
		toolStrength = Mathf.Lerp(toolStrength, targetStrength, StrengthLerp * Time.deltaTime);
		if (placeTimer > 0f)
		{
			placeTimer -= Time.deltaTime;
			return;
		}
		NatureObject randomTree = currentTreeBrush.GetRandomTree();
		float angle = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
		// Subtracting the tree's radius puts the tree's edge on the brush circle; for example,
		// BrushRadius 4 and tree radius 1 plant the tree 3 units from the touch.
		float plantDistance = currentTreeBrush.BrushRadius - randomTree.Radius;
		Vector2 pos = toolController.PosSafe2D(new Vector2(mapPos.x + Mathf.Sin(angle) * plantDistance, mapPos.z + Mathf.Cos(angle) * plantDistance), randomTree.Radius);
		if (toolController.DepthOnMap(pos) < NatureController.Instance.WaterLevel)
		{
			// Splashes appear every 10th frame and the sound plays every 20th frame. No tree is
			// planted and the timer is not reset, so the next call tries again.
			if (Time.frameCount % 10 == 0)
			{
				Vector3 splashPos = toolController.ScreenToMapWaterPos(touch.Position);
				Vector2 scatter = Vec2.RandomRangeDonut(5f, 0f);
				splashPos.x += scatter.x;
				splashPos.z += scatter.y;
				WaterSurcfaceEffect.Instance.MarkAtPos(splashPos);
				if (Time.frameCount % 20 == 0)
				{
					SimplyAudio.Instance.PlayEffect(AudioHub.Instance.PlantTreeInWater, splashPos);
				}
			}
			return;
		}
		GrowMarker.Instance.MarkAtPos(mapPos);
		DayTime dayTime = LightController.Instance.DayTime;
		SALoop sa = ((dayTime != DayTime.Day) ? AudioHub.Instance.TreeGrowLoop : AudioHub.Instance.TreeGrowLoopDay);
		// Passing growLoop in and storing the result carries one loop source across calls; the day
		// variant is used only when DayTime is Day.
		growLoop = SimplyAudio.Instance.PlayLoop(sa, mapPos, growLoop);
		TreeObjectInstance plantedTree = treeController.PlaceTree(pos, currentTreeBrush, randomTree, false);
		// A null result leaves the timer at or below zero, so planting is retried on the next
		// call. On success the delay is BrushDelay, scaled on small screens; for example, 0.1 ×
		// 0.8 gives 0.08 s.
		if (plantedTree != null)
		{
			float delayMultiplier = (SmallScreenFilter.Passed ? SmallScreenDelayMultiplyer : 1f);
			placeTimer = currentTreeBrush.BrushDelay * delayMultiplier;
			SimplyAudio.Instance.PlayEffect(AudioHub.Instance.TreePlanted, plantedTree.Positions);
		}
	}
}
