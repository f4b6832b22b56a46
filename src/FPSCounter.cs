/*
 * Shows frame rate, frame time and fixed-step rate on screen. Update and FixedUpdate add each
 * step's instantaneous rate, a coroutine averages and formats these every frequency seconds and
 * resets the sums, and OnGUI draws the latest strings, colored by rate.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter : MonoBehaviour {
	public Rect startRect = new Rect(10, 10, 75, 10);
	public bool updateColor = true;
	public bool allowDrag = true;
	public float frequency = 0.5f;
	public int nbDecimal = 1;
	 
	float accum;
	float fixedAccum;
	int frames;
	int fixedFrames;
	Color color = Color.white;
	string sFPS = string.Empty;
	GUIStyle style;
	string sFFPS;
	Color fixedColor;
	string sMS;

	void Start () {
		StartCoroutine(FPS());
	}

	void Update () {
		// With timeScale 1 and a 0.02 s frame this adds 50, so the result is the mean of per-frame
		// rates, not frames counted per second.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
	}

	void FixedUpdate() {
		fixedAccum += Time.timeScale / Time.fixedDeltaTime;
		++fixedFrames;
	}

	IEnumerator FPS() {
		// The first average waits for a whole interval of frames.
		yield return new WaitForSeconds(frequency);
		while (true) {
			// Average over the last frequency seconds.
			float fps = accum / frames;
			// At an average of 50 fps this gives "20.0" ms; the decimal count is clamped to 0 to
			// 10 before building the format string.
			sMS = (1000.0F / fps).ToString("f1");
			sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));
			float ffps = fixedAccum / fixedFrames;
			
			sFFPS = ffps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));

			// 30 and above is green, above 10 but below 30 is red, and 10 or less is yellow.
			color = (fps >= 30) ? Color.green : ((fps > 10) ? Color.red : Color.yellow);
			accum = 0.0F;
			frames = 0;

			fixedColor = (ffps >= 30) ? Color.green : ((ffps > 10) ? Color.red : Color.yellow);
			fixedAccum = 0.0F;
			fixedFrames = 0;

			yield return new WaitForSeconds(frequency);
		}
	}
	
	void OnGUI () {
		if (style == null)
		{
			style = new GUIStyle();
			style.normal.textColor = Color.white;
			style.alignment = TextAnchor.UpperLeft;
		}
		GUI.color = updateColor ? color : Color.white;
		GUI.Label(startRect, sFPS + " FPS " + sMS + " ms", style);
		GUI.color = updateColor ? fixedColor : Color.white;
		// The fixed-step line sits 20 pixels lower and also shows the current quality level index.
		GUI.Label(new Rect(startRect.x, startRect.y + 20, startRect.width, startRect.height), sFFPS + " Fixed" + " Q: " + QualitySettings.GetQualityLevel(), style);
	}

}
