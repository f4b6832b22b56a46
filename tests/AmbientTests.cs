/*
 * Tests of the light cycle, animal sleep, the raise tool's looping sound, the device filters, the
 * key light and the screen labels. Each test loads a seeded island with LoadMain and plays it
 * through Run's text commands or single EngineHost frames. ScrollTo jumps the LightController
 * straight to a chosen time of day, so a test need not sit through the cycle. Playing finds the
 * audio sources that are currently playing a named clip. The "Engine" collection makes these tests
 * run one at a time on the shared engine state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

[Collection("Engine")]
public class AmbientTests {

	/// <summary>Scrolls the light controller to the start of the light set of that time of day.</summary>
	static void ScrollTo(DayTime time) {
		var lc = LightController.Instance;
		int n = lc.LightCycle.Length, i = lc.currentLightSet;
		// Starts with what is left of the current light set: with NormalizedTime 0.25 and Duration
		// 20, ahead is 15 seconds.
		float ahead = (1 - lc.NormalizedTime) * lc.LightCycle[i].Duration;
		// Walks on from the next set, wrapping modulo n, and adds each whole set's duration until
		// it reaches the first set of the wanted time. If only the current set has that time, the
		// walk goes all the way round back to it. The wanted time must occur in the cycle, or the
		// loop never ends.
		for(i = (i + 1) % n; lc.LightCycle[i].DayTime != time; i = (i + 1) % n) {
			ahead += lc.LightCycle[i].Duration;
		}
		// The extra 0.05 seconds lands just inside the target set rather than on its boundary.
		lc.ScrollTime(ahead + 0.05f);
		// The controller passes one light set a frame.
		for(int f = 0; f < n; f++) {
			EngineHost.Step();
		}
		Assert.Equal(time, lc.DayTime);
	}

	static List<AudioSource> Playing(string clip) {
		// Because of the &&, clip.name is read only for sources that are playing.
		return EngineHost.AllObjects.SelectMany(o => o.GetComponents<AudioSource>()).Where(s => s.isPlaying && s.clip.name == clip).ToList();
	}

	[Fact]
	public void AWholeDayTakesAMinuteAndAnnouncesEachTimeOfDayOnce() {
		LoadMain(12, 0.5f);
		var lc = LightController.Instance;
		ScrollTo(DayTime.Day);
		var reported = new List<(DayTime time, DayTime now)>();
		// Subscribed after ScrollTo, so only the minute's own changes are recorded. Each entry
		// pairs the announced time with the time showing when the event fires.
		lc.OnLightChanged += t => reported.Add((t, lc.DayTime));

		// 60 seconds is one whole day, so exactly four announcements are expected, and the cycle
		// ends back at Day.
		string screen = Run("show", "wait 60");

		// Each light set announces the one it blends towards while it still shows.
		Assert.Equal(new[] { (DayTime.Dusk, DayTime.Day), (DayTime.Night, DayTime.Dusk), (DayTime.Dawn, DayTime.Night), (DayTime.Day, DayTime.Dawn) }, reported);
		Assert.Equal(DayTime.Day, lc.DayTime);
		Assert.Contains("time of day: Day, turning to Dusk", screen);
	}

	[Fact]
	public void AnAnimalSleepsAtNightAndWakesInTheDay() {
		LoadMain(81, 0.5f);
		var hare = GrowHares(FreeLand());
		Assert.NotNull(hare);
		var behaviour = hare.animalBehaviour;
		ScrollTo(DayTime.Night);

		// Polls half a second at a time, for at most one night, until the hare sleeps.
		for(float t = 0; t < MainScene.NightLength && !behaviour.IsSleeping; t += 0.5f) {
			Run("wait 0.5");
		}
		Assert.True(behaviour.IsSleeping);
		Assert.Matches(@"animals: .*Hare \w+ sleep", Run("show"));

		// Waits until both the night is over and the hare has left SLEEP, giving up after
		// NightLength + 5 seconds.
		for(float t = 0; t < MainScene.NightLength + 5 && (LightController.Instance.DayTime == DayTime.Night || behaviour.state == AnimalBehaviour.AnimationState.SLEEP); t += 0.5f) {
			Run("wait 0.5");
		}
		Assert.NotEqual(DayTime.Night, LightController.Instance.DayTime);
		Assert.NotEqual(AnimalBehaviour.AnimationState.SLEEP, behaviour.state);
		Assert.False(behaviour.IsSleeping);
	}

	[Fact]
	public void TheRaiseToolsLoopPlaysWhileDraggingAndFadesAfter() {
		LoadMain(13, 0.5f);
		Vector2 p = FreeLand();
		// The press starts 3 units left of the free spot. The eleven moves below step 0.6 units
		// each, ending 3 units right of it (10 × 0.6 = 6).
		Run("tap RaiseButton", Line("press map {0} {1}", p.x - 3, p.y));
		for(int i = 0; i <= 10; i++) {
			Run(Line("move map {0} {1}", p.x - 3 + i * 0.6f, p.y));
		}
		var loop = Playing("RaiseLoop");
		Assert.Single(loop);
		float dragging = loop[0].volume;
		Assert.True(dragging > 0.5f, "volume " + dragging);
		Assert.Matches(@"sounds: .*RaiseLoop 1", Run("show"));

		// Two frames after the release, the loop must still be playing but more quietly, which
		// shows it fades rather than stops.
		Run("release", "frames 2");
		Assert.True(loop[0].isPlaying);
		Assert.True(loop[0].volume < dragging, "volume " + loop[0].volume);

		// After 0.3 seconds the fade is over and the source no longer plays.
		Run("wait 0.3");
		Assert.Empty(Playing("RaiseLoop"));
		Assert.DoesNotContain("RaiseLoop", Run("show"));
	}

	[Fact]
	public void AFilterThatFailsChangesWhatItsCallerChooses() {
		LoadMain(14, 0.5f);
		var nc = NatureController.Instance;
		// On the default device the high settings win: high water layers and the 2048-pixel ground
		// texture.
		Assert.Equal(nc.HighWaterLayers, nc.WaterLayers);
		Assert.Equal("grassTexture01_2048", TextureController.Instance.GroundMaterial.GetTexture("_MainTex").name);

		// A small device: little memory and textures of at most 1024 pixels.
		Boot(14);
		SystemInfo.systemMemorySize = 512;
		SystemInfo.graphicsMemorySize = 256;
		SystemInfo.maxTextureSize = 1024;
		// The scene loads only after SystemInfo holds the small device's values, and one Step lets
		// its controllers read them.
		EngineHost.LoadScene("Main");
		EngineHost.Step();
		nc = NatureController.Instance;
		Assert.Equal(nc.LowWaterLayers, nc.WaterLayers);
		Assert.Equal("grassTexture01_1024", TextureController.Instance.GroundMaterial.GetTexture("_MainTex").name);
		// One optional check that passes lets the device pass after all.
		var filter = MainScene.Filter("HighResWaterOrSome", nc.HighResWater.LockObjects);
		filter.LockObjectsOptional = new DeviceLockAndroid[] { ScriptableObject.CreateInstance<DeviceLockAndroidMemory>() };
		// Wake runs again so that Passed is worked out with the new optional list.
		ScriptableObject.Wake(filter);
		Assert.True(filter.Passed);
		Scenes.Boot();
	}

	[Fact]
	public void TheKeyLightCastsNoShadowsWithoutAFastGpu() {
		LoadMain(15, 0.5f);
		// On the default device the key light casts no shadows, and the fill light stays on.
		Assert.Equal(LightShadows.None, LightController.Instance.KeyLight.shadows);
		Assert.True(LightController.Instance.FillLight.gameObject.activeSelf);
	}

	[Fact]
	public void TheLabelsShowTheFrameRateAndTheBuild() {
		LoadMain(16, 0.5f);
		// The one-second wait gives the frame-rate label time to fill in before the screen is
		// read.
		string screen = Run("wait 1", "show");
		Assert.Matches(@"label at \(10, 10\): \d+\.\d FPS \d+\.\d ms", screen);
		Assert.Contains("label at (0, 10): Build: 1.0", screen);
	}
}
