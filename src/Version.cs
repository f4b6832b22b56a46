/*
 * Draws a build label in the top-right corner; in the editor outside play mode it overwrites build
 * with the current time every update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Version : MonoBehaviour {
	
	private Rect pos;
	public string build;
	private GUIStyle style;
	
	void OnGUI(){
		GUI.Label(pos, "Build: "+build, style);
	}
	
	public void Start() {
		style = new GUIStyle();
		style.normal.textColor = Color.cyan;
		style.alignment = TextAnchor.UpperRight;
		pos = new Rect(0, 10, 	(Screen.width-10), 150);
	}
	
	public void Update() {
		if(Application.isEditor && !Application.isPlaying) {
			build = System.DateTime.Now.ToString();
		}
	}
}
