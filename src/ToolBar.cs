using UnityEngine;

/// <summary>
/// A bar of tool buttons, each paired with the tool at the same index. A press remembers the button
/// and its tool; a release on that button selects the tool (a release on the selected button
/// unselects it when toggleButton is set); dragging out of the pressed button selects its tool and
/// hands the touch over to it, which is how the magnifier is pulled onto the map.
/// </summary>
public class ToolBar : MonoBehaviour {
	public Button[] Buttons = new Button[0];
	public NatureTool[] Tools = new NatureTool[0];
	public GuiElement guiElem;

	protected ToolController toolController;
	protected bool toggleButton = true;

	protected Button selectedToolButton;
	protected NatureTool selectedTool;
	protected Button pressedToolButton;
	protected NatureTool pressedTool;
	protected bool buttonSelected;
	protected bool draggedOut;

	protected void Start() {
		toolController = ToolController.Instance;
	}

	public virtual void Show() {
		if (guiElem != null)
			guiElem.Show();
		foreach (Button button in Buttons) {
			button.Enable();
		}
	}

	public virtual void Hide() {
		if (guiElem != null)
			guiElem.Hide();
		foreach (Button button in Buttons) {
			button.Disable();
		}
		selectedToolButton = null;
		selectedTool = null;
		pressedToolButton = null;
		pressedTool = null;
	}

	private void Update() {
		// Another bar or a view switch may have changed the tool: the selection follows the controller.
		if (selectedTool != null && toolController.currentTool != selectedTool) {
			selectedToolButton = null;
			selectedTool = null;
		}

		for (int i = 0; i < Buttons.Length; i++) {
			Button button = Buttons[i];
			if (button.OnPressOut) {
				OnButtonOut(button, Tools[i]);
			} else if (button.OnPress) {
				pressedToolButton = button;
				pressedTool = Tools[i];
				buttonSelected = false;
				draggedOut = false;
			} else if (button.OnPressRelease) {
				OnButtonRelease(button);
			}
		}
		foreach (Button button in Buttons) {
			button.Selected = button == selectedToolButton;
		}
	}

	private void OnButtonRelease(Button button) {
		if (button != pressedToolButton)
			return;

		// The release that follows a drag-out is the button letting go of the touch, not a tap.
		if (draggedOut) {
			draggedOut = false;
		} else if (button == selectedToolButton && toggleButton) {
			toolController.SelectTool(null, true);
			selectedToolButton = null;
			selectedTool = null;
		} else {
			toolController.SelectTool(pressedTool, true);
			selectedToolButton = button;
			selectedTool = pressedTool;
			buttonSelected = true;
		}
		pressedToolButton = null;
		pressedTool = null;
	}

	private void OnButtonOut(Button button, NatureTool tool) {
		if (button != pressedToolButton || draggedOut)
			return;

		// Dragged out, the tool is picked up rather than chosen: it is selected without the
		// user-selection effects and takes the touch from the button.
		if (toolController.currentTool != tool) {
			toolController.SelectTool(tool, false);
		}
		selectedToolButton = button;
		selectedTool = tool;
		toolController.BeginDrag(button.touch);
		button.ReleaseTouch();
		draggedOut = true;
	}
}
