/*
 * Boots with seed 41 and follows the loader scene: after 0.3 s its fade is partly done, at 1.3 s
 * it still plays the hare looking around, and by 4.3 s Main is active and the loader is destroyed.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

[Collection("Engine")]
public class StartTests {

	[Fact]
	public void LoaderFadesLoadsMainAndSwitchesToIt() {
		Boot(41);
		var loader = EngineHost.AllObjects.Select(o => o.GetComponent<LoaderController>()).Single(c => c != null);
		Assert.Equal("Loader", EngineHost.ActiveScene);

		EngineHost.Run(0.3f);
		float midFade = loader.fadeRender.material.color.a;
		Assert.InRange(midFade, 0.01f, 0.99f);

		EngineHost.Run(1f);
		Assert.Equal("Loader", EngineHost.ActiveScene);
		Assert.True(loader.hareAnimation.IsPlaying("hare_lookAround"));

		EngineHost.Run(3f);
		Assert.Equal("Main", EngineHost.ActiveScene);
		Assert.True(loader == null);

		Assert.StartsWith("scene: Main", Run("show"));
	}
}
