/*
 * Sets the renderer's material queue at start to a chosen base plus Offset.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SetRenderQuque : MonoBehaviour {
	
	[IntList(new string[] {
			"Default",
			"Background",
			"Geometry",
			"AlphaTest",
			"Transparent",
			"Overlay"},
		new int[] {
			0,
			1000,
			2000,
			2450,
			3000,
			4000})]
	public int RenderQueue;
	public int Offset;
	
	void Start () {
		Renderer r = renderer;
		
		
		int queue = RenderQueue;
		
		// Zero keeps the material's own band: e.g. 3100 snaps down to 3000, and anything under
		// 1000 stays 0.
		if(queue == 0) {
			int q = r.material.renderQueue;
			if(q >= 4000)
				queue = 4000;
			else if(q >= 3000)
				queue = 3000;
			else if(q >= 2450)
				queue = 2450;
			else if(q >= 2000)
				queue = 2000;
			else if(q >= 1000)
				queue = 1000;
		}
		
		r.material.renderQueue = (queue + Offset);
	}
}
