using System.IO;
using UnityEngine;

/// <summary>
/// The Main scene, built in code as its scene file would be. Each part of the game adds its objects in
/// its own file (MainScene.*.cs) and what the player sees of it to `show`.
/// </summary>
public static partial class MainScene {

	/// <summary>The layer of the on-screen buttons, seen only by the GUI camera.</summary>
	public const int GuiLayer = 8;

	public static void Build() {
		BuildWorld();
		BuildGui();
		BuildAnimals();
		BuildAmbient();
	}

	public static void Show(TextWriter w) {
		ShowWorld(w);
		ShowGui(w);
		ShowAnimals(w);
		ShowAmbient(w);
	}

	static partial void BuildWorld();
	static partial void BuildGui();
	static partial void BuildAnimals();
	static partial void BuildAmbient();
	static partial void ShowWorld(TextWriter w);
	static partial void ShowGui(TextWriter w);
	static partial void ShowAnimals(TextWriter w);
	static partial void ShowAmbient(TextWriter w);
}
