using System.Collections.Generic;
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

	static void LoadMain() {
		Scenes.Boot();
		EngineHost.LoadScene("Main");
		EngineHost.Step();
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
		for(int f = 0; f < n && lc.DayTime != time; f++) {
			EngineHost.Step();
		}
		Assert.Equal(time, lc.DayTime);
	}

	[Fact]
	public void DayTurnsToNightAndOnLightChangedReportsIt() {
		LoadMain();
		var lc = LightController.Instance;
		ScrollTo(DayTime.Dusk);
		var reported = new List<(DayTime time, DayTime now)>();
		lc.OnLightChanged += t => reported.Add((t, lc.DayTime));

		string screen = Run("show", "wait " + (MainScene.DuskLength + 0.5f), "show");

		Assert.Contains((DayTime.Night, DayTime.Dusk), reported);
		Assert.Equal(DayTime.Night, lc.DayTime);
		Assert.Contains("time of day: Dusk, turning to Night", screen);
		Assert.Contains("time of day: Night, turning to Dawn", screen);
	}

	[Fact]
	public void AWholeDayPassesInAMinuteAndTheCycleRepeats() {
		LoadMain();
		var lc = LightController.Instance;
		var reported = new List<DayTime>();
		lc.OnLightChanged += t => reported.Add(t);
		float start = lc.NormalizedDayTime;

		EngineHost.Run(60f);

		Assert.Equal(new[] { DayTime.Day, DayTime.Dusk, DayTime.Night, DayTime.Dawn }.OrderBy(t => t), reported.OrderBy(t => t));
		Assert.InRange(Mathf.Abs(lc.NormalizedDayTime - start), 0f, 0.01f);
	}

	[Fact]
	public void LabelsShowTheFrameRateAndTheBuild() {
		LoadMain();
		string screen = Run("wait 1", "show");
		Assert.Matches(@"label at \(10, 10\): \d+(\.\d)? FPS", screen);
		Assert.Contains("Build: 1.0", screen);
	}

	[Fact]
	public void AFilterThatFailsChoosesLessWaterAndNoShadows() {
		// TODO once the world part names its checks.
	}
}
