/*
 * Runs one typed command line against the engine host: the line is split into words, the command
 * word picks a case, and each case either sets simulated mouse or key input and steps frames, or
 * writes a report to the writer. Point and Number read values from the word array through a shared
 * index i and advance it, so Execute can afterwards reject leftover words. A position is either
 * two pixel numbers or "map X Z", which MapToScreen projects through the main camera at ground
 * height. Format, lookup and index errors become one "error:" line instead of escaping.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The typed commands: time, the mouse (screen pixels, origin bottom left, or `map X Z`), taps on named
/// buttons, keys, and `show` / `height` to see the screen.
/// </summary>
public static class Commands {

	public static void Execute(string line, TextWriter w) {
		// A null separator array splits on any whitespace, and RemoveEmptyEntries drops the gaps,
		// so "press   10 20" yields exactly three words.
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and comment lines whose first word starts with # do nothing.
		if(a.Length == 0 || a[0].StartsWith("#")) {
			return;
		}
		try {
			// i is the index of the next unread word; every Number and Point call moves it past
			// what it consumed.
			int i = 1;
			string command = a[0].ToLowerInvariant();
			switch(command) {
			case "wait":
				EngineHost.Run(Number(a, ref i));
				break;
			case "frames":
				// The cast truncates, so "frames 2.7" steps twice, and zero or a negative count
				// steps none.
				for(int n = (int)Number(a, ref i); n > 0; n--) {
					EngineHost.Step();
				}
				break;
			case "press":
				Input.SetMousePosition(Point(a, ref i));
				Input.SetMouseButton(0, true);
				// One step lets the game see the press in a frame of its own.
				EngineHost.Step();
				break;
			case "move":
				Input.SetMousePosition(Point(a, ref i));
				EngineHost.Step();
				break;
			case "release":
				Input.SetMouseButton(0, false);
				EngineHost.Step();
				break;
			case "drag":
				Drag(Point(a, ref i), a, ref i);
				break;
			case "tap":
				// tap and key read their name straight from a[1] without advancing i, which is why
				// the leftover check below exempts them.
				Tap(a.Length > 1 ? a[1] : throw new FormatException("tap needs a name"));
				break;
			case "key":
				Key(a.Length > 1 ? a[1] : throw new FormatException("key needs a name"));
				break;
			case "show":
				Show(w);
				break;
			case "height":
				// The two reads run left to right, so the first number is x and the second z.
				float x = Number(a, ref i), z = Number(a, ref i);
				w.WriteLine("height {0} {1}: {2}", F(x), F(z), F(NatureLib.GetDepth(new Vector2(x, z))));
				break;
			default:
				throw new FormatException("unknown command '" + a[0] + "'");
			}
			// Extra words are rejected after the command has already run, e.g. "move 10 20 30"
			// moves and then reports too many values.
			if(i < a.Length && command != "tap" && command != "key") {
				throw new FormatException("too many values");
			}
		} catch(Exception e) when(e is FormatException || e is InvalidOperationException || e is IndexOutOfRangeException) {
			// Only the three caught exception kinds are turned into this line; any other exception
			// still propagates.
			w.WriteLine("error: {0}: {1}", line.Trim(), e.Message);
		}
	}

	/// <summary>Where the map point (x, ground height, z) shows through the current main camera.</summary>
	public static Vector3 MapToScreen(float x, float z) {
		Camera cam = CameraController.Instance != null ? CameraController.Instance.MainCamera : null;
		if(cam == null) {
			throw new InvalidOperationException("no map camera in this scene");
		}
		Vector3 p = cam.WorldToScreenPoint(new Vector3(x, NatureLib.GetDepth(new Vector2(x, z)), z));
		// z is dropped because WorldToScreenPoint puts view depth there, while mouse positions use
		// only x and y.
		return new Vector3(p.x, p.y, 0);
	}

	/// <summary>The screen point of an active object with a collider, seen by the camera that draws its layer.</summary>
	public static Vector3 ObjectToScreen(string name) {
		// The first object with that name wins, but only if it is active and has a collider, so
		// hidden buttons never match.
		var target = EngineHost.AllObjects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && o.GetComponent<Collider>() != null);
		if(target == null) {
			throw new InvalidOperationException("no button named '" + name + "' on screen");
		}
		// Among enabled, active cameras whose culling mask has the target's layer bit (layer 8
		// tests bit 256), the highest depth is taken, as that camera draws on top.
		var cam = EngineHost.AllObjects.Select(o => o.GetComponent<Camera>())
			.Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy && (c.cullingMask & (1 << target.layer)) != 0)
			.OrderByDescending(c => c.depth).FirstOrDefault();
		if(cam == null) {
			throw new InvalidOperationException("no camera shows '" + name + "'");
		}
		Vector3 p = cam.WorldToScreenPoint(target.GetComponent<Collider>().bounds.center);
		return new Vector3(p.x, p.y, 0);
	}

	static void Drag(Vector3 from, string[] a, ref int i) {
		Vector3 to = Point(a, ref i);
		float seconds = Number(a, ref i);
		Input.SetMousePosition(from);
		Input.SetMouseButton(0, true);
		EngineHost.Step();
		// At least one step is taken; a zero duration jumps straight to the end point, and a
		// duration of three frame times moves to 1/3, 2/3 and finally exactly "to".
		int frames = Math.Max(1, (int)Math.Ceiling(seconds / EngineHost.FrameTime));
		for(int f = 1; f <= frames; f++) {
			Input.SetMousePosition(Vector3.Lerp(from, to, (float)f / frames));
			EngineHost.Step();
		}
		Input.SetMouseButton(0, false);
		EngineHost.Step();
	}

	static void Tap(string name) {
		Input.SetMousePosition(ObjectToScreen(name));
		Input.SetMouseButton(0, true);
		EngineHost.Step();
		Input.SetMouseButton(0, false);
		EngineHost.Step();
	}

	static void Key(string name) {
		KeyCode key;
		// The match ignores case, so "space" and "Space" name the same key.
		if(!Enum.TryParse(name, true, out key)) {
			throw new FormatException("unknown key '" + name + "'");
		}
		Input.SetKey(key, true);
		EngineHost.Step();
		Input.SetKey(key, false);
		EngineHost.Step();
	}

	static void Show(TextWriter w) {
		w.WriteLine("scene: {0}  frame {1}  time {2}s", EngineHost.ActiveScene, Time.frameCount, F(Time.time));
		// The loader scene reports its fade alpha and hare animation; every other scene defers to
		// MainScene.Show.
		if(EngineHost.ActiveScene == "Loader") {
			var loader = EngineHost.AllObjects.Select(o => o.GetComponent<LoaderController>()).FirstOrDefault(c => c != null);
			if(loader != null) {
				w.WriteLine("loader: fade {0}, hare {1}", F(loader.fadeRender.material.color.a),
					loader.hareAnimation.IsPlaying("hare_lookAround") ? "looking around" : "still");
			}
		} else {
			MainScene.Show(w);
		}
		w.WriteLine("drawn: {0} meshes", Graphics.Drawn.Count);
		foreach(var label in GUI.Labels) {
			w.WriteLine("label at ({0}, {1}): {2}", F(label.rect.x), F(label.rect.y), label.text);
		}
	}

	static Vector3 Point(string[] a, ref int i) {
		// The word "map" is consumed first, then two numbers as map X and Z.
		if(i < a.Length && a[i] == "map") {
			i++;
			float x = Number(a, ref i);
			return MapToScreen(x, Number(a, ref i));
		}
		float sx = Number(a, ref i);
		return new Vector3(sx, Number(a, ref i), 0);
	}

	static float Number(string[] a, ref int i) {
		float v;
		// The invariant culture makes "1.5" parse the same on every locale; the message tells a
		// missing value from a malformed one.
		if(i >= a.Length || !float.TryParse(a[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v)) {
			throw new FormatException(i >= a.Length ? "a number is missing" : "'" + a[i] + "' is not a number");
		}
		i++;
		return v;
	}

	public static string F(float v) {
		// Rounds to at most two decimals and drops trailing zeros: 3.14159 prints "3.14" and 2.0
		// prints "2".
		return v.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
