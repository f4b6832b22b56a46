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
		treeController = SingleBehaviour<TreeController>.Instance;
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
			SingleBehaviour<SimplyAudio>.Instance.PlayEffect(SingleBehaviour<AudioHub>.Instance.SelectTreeTool);
		}
	}

	public void SelectBrush(TreeCategory tree)
	{
		if (tree != TreeCategory.None && (int)tree < TreeBrushes.Length)
		{
			currentTreeBrush = TreeBrushes[(int)tree];
		}
		SingleBehaviour<SimplyAudio>.Instance.PlayEffect(SingleBehaviour<AudioHub>.Instance.SelectTreeType);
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
		SingleBehaviour<GuiController>.Instance.HideTreeBar();
	}

	public override void Begin(STTouch touch)
	{
		toolStrength = PushStrength;
		placeTimer = 0f;
		PlaceTree(touch);
		SingleBehaviour<GuiController>.Instance.HideTreeBar();
	}

	public override void Continue(STTouch touch)
	{
		PlaceTree(touch);
	}

	public override void End()
	{
	}

	/// <summary>
	/// Runs every frame of a touch. It first grows this brush's trees under the brush, then plants
	/// a new tree once the delay has elapsed.
	/// </summary>
	private void PlaceTree(STTouch touch)
	{
		Vector3 vector = toolController.ScreenToMapPosSafe(touch.Position);
		if (vector == Vector3.zero)
		{
			// Vector3.zero is taken as "no usable map position", so nothing grows or plants this
			// frame.
			return;
		}
		Vector3 b = vector - lastMapPos;
		// Strength drops as the per-frame move grows. With MaxMoveDist 2 and MaxStrength 4, a move
		// of 1.5 gives Clamp01(0.5)*4 = 2, and a move of 2 or more gives 0.
		float a = Mathf.Clamp01(MaxMoveDist - b.magnitude) * MaxStrength;
		lastMapPos = vector;
		if (!AllowStillGrowth && b.magnitude < 0.001f)
		{
			a = 0f;
		}
		// On devices passing the small-screen filter the grow radius is scaled up, e.g. 4 * 3.5 =
		// 14.
		float num = ((!SmallScreenFilter.Passed) ? 1f : SmallScreenGrowRadiusMultiplyer);
		int num2 = NatureLib.TestAllCollisionsMasked(new Vector2(vector.x, vector.z), currentTreeBrush.BrushRadius * num, CollisionMask.Tree);
		if (num2 != 0)
		{
			NatureLib.GetCollisionRegister();
			for (int i = 0; i < num2; i++)
			{
				TreeObjectInstance treeObjectInstance = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[i]) as TreeObjectInstance;
				// Skips hits that are not tree instances or whose master object's category is not
				// 0.
				if (!(treeObjectInstance != null) || treeObjectInstance.MasterObject.Category != 0)
				{
					continue;
				}
				TreeObjectInstance treeObjectInstance2 = treeObjectInstance;
				// Animals spawn once for each tree whose Grow call returns true, so one frame can
				// spawn several populations.
				if (treeObjectInstance2.OriginTreeBrush == currentTreeBrush && treeObjectInstance2.Grow())
				{
					SingleBehaviour<BioGrid>.Instance.SpawnAnimals(vector, currentTreeBrush.animalPopulation);
				}
			}
		}
		toolStrength = Mathf.Lerp(toolStrength, a, StrengthLerp * Time.deltaTime);
		// This countdown gates only planting. Growing above still runs every frame.
		if (placeTimer > 0f)
		{
			placeTimer -= Time.deltaTime;
			return;
		}
		NatureObject randomTree = currentTreeBrush.GetRandomTree();
		float num3 = UnityEngine.Random.Range(0f, Mathf.PI * 2f);
		// The tree centre sits BrushRadius minus the tree radius from the touch point, so the
		// whole tree stays inside the brush circle.
		float num4 = currentTreeBrush.BrushRadius - randomTree.Radius;
		Vector2 pos = toolController.PosSafe2D(new Vector2(vector.x + Mathf.Sin(num3) * num4, vector.z + Mathf.Cos(num3) * num4), randomTree.Radius);
		// Nothing is planted below water level. Instead a splash appears every 10th frame, with
		// sound only every 20th.
		if (toolController.DepthOnMap(pos) < SingleBehaviour<NatureController>.Instance.WaterLevel)
		{
			if (Time.frameCount % 10 == 0)
			{
				Vector3 vector2 = toolController.ScreenToMapWaterPos(touch.Position);
				Vector2 vector3 = Vec2.RandomRangeDonut(5f, 0f);
				vector2.x += vector3.x;
				vector2.z += vector3.y;
				SingleBehaviour<WaterSurcfaceEffect>.Instance.MarkAtPos(vector2);
				if (Time.frameCount % 20 == 0)
				{
					SingleBehaviour<SimplyAudio>.Instance.PlayEffect(SingleBehaviour<AudioHub>.Instance.PlantTreeInWater, vector2);
				}
			}
			return;
		}
		SingleBehaviour<GrowMarker>.Instance.MarkAtPos(vector);
		DayTime dayTime = SingleBehaviour<LightController>.Instance.DayTime;
		SALoop sa = ((dayTime != 0) ? SingleBehaviour<AudioHub>.Instance.TreeGrowLoop : SingleBehaviour<AudioHub>.Instance.TreeGrowLoopDay);
		growLoop = SingleBehaviour<SimplyAudio>.Instance.PlayLoop(sa, vector, growLoop);
		TreeObjectInstance treeObjectInstance3 = treeController.PlaceTree(pos, currentTreeBrush, randomTree, false);
		if (treeObjectInstance3 != null)
		{
			// Small screens plant faster, e.g. 0.1 * 0.8 = 0.08 s between trees.
			float num5 = ((!SmallScreenFilter.Passed) ? 1f : SmallScreenDelayMultiplyer);
			placeTimer = currentTreeBrush.BrushDelay * num5;
			SingleBehaviour<SimplyAudio>.Instance.PlayEffect(SingleBehaviour<AudioHub>.Instance.TreePlanted, treeObjectInstance3.Positions);
		}
	}
}
