using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class AmbientTests {

	static string Run(params string[] lines) {
		var w = new StringWriter();
		foreach(var line in lines) {
			Commands.Execute(line, w);
		}
		return w.ToString();
	}

	static string N(float v) {
		return v.ToString("0.##", CultureInfo.InvariantCulture);
	}

	/// <summary>A seed only where the island matters; TreeController keeps its trees' places in a static tree
	/// across loads, so the same island loaded thrice in a run would stack three trees on one place.</summary>
	static void LoadMain(int seed = 0) {
		Scenes.Boot();
		if(seed != 0) {
			UnityEngine.Random.InitState(seed);
		}
		EngineHost.LoadScene("Main");
		EngineHost.Run(0.5f);
	}

	/// <summary>Scrolls the light controller to the start of the light set of that time of day.</summary>
	static void ScrollTo(DayTime time) {
		var lc = LightController.Instance;
		int n = lc.LightCycle.Length, i = lc.currentLightSet;
		float ahead = (1 - lc.NormalizedTime) * lc.LightCycle[i].Duration;
		for(i = (i + 1) % n; lc.LightCycle[i].DayTime != time; i = (i + 1) % n) {
			ahead += lc.LightCycle[i].Duration;
		}
		lc.ScrollTime(ahead + 0.05f);
		// The controller passes one light set a frame.
		for(int f = 0; f < n; f++) {
			EngineHost.Step();
		}
		Assert.Equal(time, lc.DayTime);
	}

	/// <summary>Dry ground in the middle of the map, on screen above the bars, with no tree within 12 units.</summary>
	static Vector2 DryLand() {
		var nc = NatureController.Instance;
		for(float z = 20; z <= 80; z += 4) {
			for(float x = 20; x <= 80; x += 4) {
				var p = new Vector2(x, z);
				bool dry = Enumerable.Range(0, 9).All(i => NatureLib.GetDepth(p + new Vector2(i % 3 - 1, i / 3 - 1) * 6) > nc.WaterLevel + 0.5f);
				Vector3 screen = Commands.MapToScreen(x, z);
				if(dry && screen.x > 150 && screen.x < 870 && screen.y > 330 && screen.y < 650 && !NatureLib.TestCollisionMasked(p, 12, CollisionMask.Tree)) {
					return p;
				}
			}
		}
		throw new Xunit.Sdk.XunitException("no dry land");
	}

	static List<AudioSource> Playing(string clip) {
		return EngineHost.AllObjects.SelectMany(o => o.GetComponents<AudioSource>()).Where(s => s.isPlaying && s.clip.name == clip).ToList();
	}

	[Fact]
	public void DayTurnsToNightAndOnLightChangedReportsIt() {
		LoadMain();
		var lc = LightController.Instance;
		ScrollTo(DayTime.Dusk);
		var reported = new List<(DayTime time, DayTime now)>();
		lc.OnLightChanged += t => reported.Add((t, lc.DayTime));

		string screen = Run("show", "wait " + N(MainScene.DuskLength + 0.5f), "show");

		// Announced while dusk is still blending towards the night, then the night comes.
		Assert.Equal(new[] { (DayTime.Night, DayTime.Dusk) }, reported);
		Assert.Equal(DayTime.Night, lc.DayTime);
		Assert.Contains("time of day: Dusk, turning to Night", screen);
		Assert.Contains("time of day: Night, turning to Dawn", screen);
	}

	[Fact]
	public void AWholeDayTakesAMinuteAndAnnouncesEachTimeOfDayOnce() {
		LoadMain();
		ScrollTo(DayTime.Day);
		var reported = new List<DayTime>();
		LightController.Instance.OnLightChanged += t => reported.Add(t);

		Run("wait 60");

		// Each light set announces the one it blends towards.
		Assert.Equal(new[] { DayTime.Dusk, DayTime.Night, DayTime.Dawn, DayTime.Day }, reported);
		Assert.Equal(DayTime.Day, LightController.Instance.DayTime);
	}

	[Fact]
	public void AnAnimalSleepsAtNightAndWakesInTheDay() {
		LoadMain(81);
		Vector2 spot = DryLand();
		Run("tap TreeButton", "wait 1", "tap Tree_Birch", "wait 0.5");
		AnimalGameObject hare = null;
		for(int pass = 0; pass < 6 && hare == null; pass++) {
			Vector2 d = new Vector2(Mathf.Sin(pass * 1.1f), Mathf.Cos(pass * 1.1f)) * 4;
			Run(string.Format("drag map {0} {1} map {2} {3} 2", N(spot.x + d.x), N(spot.y + d.y), N(spot.x - d.x), N(spot.y - d.y)), "wait 1.5");
			hare = EngineHost.AllObjects.Select(o => o.GetComponent<AnimalGameObject>()).FirstOrDefault(a => a != null && a.AnimalInstance != null && a.AnimalCategory == AnimalCategory.Hare);
		}
		Assert.NotNull(hare);
		var behaviour = hare.animalBehaviour;
		ScrollTo(DayTime.Night);

		for(float t = 0; t < MainScene.NightLength && !behaviour.IsSleeping; t += 0.5f) {
			Run("wait 0.5");
		}
		Assert.True(behaviour.IsSleeping);
		Assert.Matches(@"animals: .*Hare \w+ sleep", Run("show"));

		for(float t = 0; t < MainScene.NightLength + 5 && (LightController.Instance.DayTime == DayTime.Night || behaviour.state == AnimalBehaviour.AnimationState.SLEEP); t += 0.5f) {
			Run("wait 0.5");
		}
		Assert.NotEqual(DayTime.Night, LightController.Instance.DayTime);
		Assert.NotEqual(AnimalBehaviour.AnimationState.SLEEP, behaviour.state);
		Assert.False(behaviour.IsSleeping);
	}

	[Fact]
	public void TheRaiseToolsLoopPlaysWhileDraggingAndFadesAfter() {
		LoadMain();
		Vector2 p = DryLand();
		Run("tap RaiseButton", string.Format("press map {0} {1}", N(p.x - 3), N(p.y)));
		for(int i = 0; i <= 10; i++) {
			Run(string.Format("move map {0} {1}", N(p.x - 3 + i * 0.6f), N(p.y)));
		}
		var loop = Playing("RaiseLoop");
		Assert.Single(loop);
		float dragging = loop[0].volume;
		Assert.True(dragging > 0.5f, "volume " + dragging);
		Assert.Matches(@"sounds: .*RaiseLoop 1", Run("show"));

		Run("release", "frames 2");
		Assert.True(loop[0].isPlaying);
		Assert.True(loop[0].volume < dragging, "volume " + loop[0].volume);

		Run("wait 0.3");
		Assert.Empty(Playing("RaiseLoop"));
		Assert.DoesNotContain("RaiseLoop", Run("show"));
	}

	[Fact]
	public void AFilterThatFailsChangesWhatItsCallerChooses() {
		LoadMain();
		var nc = NatureController.Instance;
		Assert.Equal(nc.HighWaterLayers, nc.WaterLayers);
		Assert.Equal("grassTexture01_2048", TextureController.Instance.GroundMaterial.GetTexture("_MainTex").name);

		// A small device: little memory and textures of at most 1024 pixels.
		Scenes.Boot();
		SystemInfo.systemMemorySize = 512;
		SystemInfo.graphicsMemorySize = 256;
		SystemInfo.maxTextureSize = 1024;
		EngineHost.LoadScene("Main");
		EngineHost.Step();
		nc = NatureController.Instance;
		Assert.Equal(nc.LowWaterLayers, nc.WaterLayers);
		Assert.Equal("grassTexture01_1024", TextureController.Instance.GroundMaterial.GetTexture("_MainTex").name);
		Scenes.Boot();
	}

	[Fact]
	public void TheKeyLightCastsNoShadowsWithoutAFastGpu() {
		LoadMain();
		Assert.DoesNotContain("Adreno", SystemInfo.graphicsDeviceName);
		Assert.Equal(LightShadows.None, LightController.Instance.KeyLight.shadows);
		Assert.True(LightController.Instance.FillLight.gameObject.activeSelf);
	}

	[Fact]
	public void TheLabelsShowTheFrameRateAndTheBuild() {
		LoadMain();
		string screen = Run("wait 1", "show");
		Assert.Matches(@"label at \(10, 10\): \d+\.\d FPS \d+\.\d ms", screen);
		Assert.Contains("label at (0, 10): Build: 1.0", screen);
	}
}
