using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>What the tests share: a seeded island, the start's commands, the spots and hares they play with.</summary>
static class TestGame {

	/// <summary>Boots on a seeded random and clears TreeController's static bird tree, which keeps the trees of
	/// earlier loads (the same island loaded twice overflows it; birds would seek trees of an old scene).</summary>
	public static void Boot(int seed) {
		Scenes.Boot();
		UnityEngine.Random.InitState(seed);
		typeof(TreeController).GetField("birdPlacements", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new KdTree<TreeObjectInstance>(2));
	}

	public static void LoadMain(int seed, float seconds) {
		Boot(seed);
		EngineHost.LoadScene("Main");
		EngineHost.Run(seconds);
	}

	public static string Run(params string[] lines) {
		var w = new StringWriter();
		foreach(var line in lines) {
			Commands.Execute(line, w);
		}
		Assert.DoesNotContain("error:", w.ToString());
		return w.ToString();
	}

	/// <summary>A command line: the format with the numbers written as the commands read them.</summary>
	public static string Line(string format, params float[] v) {
		return string.Format(format, v.Select(x => (object)Commands.F(x)).ToArray());
	}

	/// <summary>On screen above the bars at the bottom, where presses go to the buttons.</summary>
	public static bool AboveBars(float x, float z) {
		Vector3 s = Commands.MapToScreen(x, z);
		return s.x > 150 && s.x < 870 && s.y > 330 && s.y < 650;
	}

	/// <summary>Dry middle ground with no tree within 12 units, away from the spots already taken.</summary>
	public static Vector2 FreeLand(params Vector2[] taken) {
		var nc = NatureController.Instance;
		for(float z = 20; z <= 80; z += 4) {
			for(float x = 20; x <= 80; x += 4) {
				var p = new Vector2(x, z);
				bool dry = Enumerable.Range(0, 9).All(i => {
					float d = NatureLib.GetDepth(p + new Vector2(i % 3 - 1, i / 3 - 1) * 6);
					return d > nc.WaterLevel + 0.5f && d < nc.MountainLevel;
				});
				if(dry && AboveBars(x, z) && !NatureLib.TestCollisionMasked(p, 12, CollisionMask.Tree) && taken.All(t => (t - p).magnitude > 30)) {
					return p;
				}
			}
		}
		throw new Xunit.Sdk.XunitException("no free land");
	}

	public static List<AnimalGameObject> Animals(AnimalCategory kind) {
		return EngineHost.AllObjects.Select(o => o.GetComponent<AnimalGameObject>())
			.Where(a => a != null && a.AnimalInstance != null && a.AnimalCategory == kind).ToList();
	}

	/// <summary>Plants birches around p with the tree tool until a hare lives there.</summary>
	public static AnimalGameObject GrowHares(Vector2 p) {
		if(!(ToolController.Instance.currentTool is TreeTool)) {
			Run("tap TreeButton", "wait 1");
		}
		Run("tap Tree_Birch", "wait 0.5");
		for(int pass = 0; pass < 6; pass++) {
			Vector2 d = new Vector2(Mathf.Sin(pass * 1.1f), Mathf.Cos(pass * 1.1f)) * 4;
			Run(Line("drag map {0} {1} map {2} {3} 2", p.x + d.x, p.y + d.y, p.x - d.x, p.y - d.y), "wait 1.5");
			var hare = Animals(AnimalCategory.Hare).FirstOrDefault(h => (Vec3.XZ(h.transform.position) - p).magnitude < 15);
			if(hare != null) {
				return hare;
			}
		}
		return null;
	}
}
