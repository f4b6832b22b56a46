/*
 * Button that is shown and hidden through a GuiElement and turns 180 degrees about y while the
 * current tool is a CameraTool.
 */
using UnityEngine;

public class CameraButton : Button {
	
	public GuiElement guiElem;
	
	private Quaternion open;
	private Quaternion close;
	private float closeBlend;
	
	private ToolController toolController;
	
	public void Start() {
		
		this.TouchButton.MainCamera = GuiController.Instance.GuiCamera;
		this.open = this.transform.localRotation;
		this.close = Quaternion.Euler(0, 180, 0) * open;
		toolController = ToolController.Instance;
		// Button.Start is not virtual, so it is called explicitly to subscribe the touch handlers.
		base.Start();
	} 
	
	public void Show() {
		
		guiElem.Show();
		Enable();
		
	}
	
	public void Hide() {
		
		guiElem.Hide();
		Disable();
		
	}
	
	public void Update() {
		closeBlend = Mathf.Lerp(closeBlend, toolController.currentTool is CameraTool ? 1f : 0f, Time.deltaTime * 10f);
		trans.localRotation = Quaternion.Lerp(open, close, closeBlend);
	}
}
