/*
 * Tool bar for five food buttons. Pressing a button selects the food tool for its category, and
 * dragging out of the button hands the touch to the tool controller as a drag. Dragging the food
 * back over the selected button gives the touch back to that button and drops the food. The
 * selection and drag flags it works with are inherited from ToolBar.
 */
using UnityEngine;

public class FoodBar : ToolBar {
		
	[HideInInspector]
	public FoodTool foodTool;
	
	public FoodBarView view;
	
	private Transform selectedIndicator;
	private Transform trans;
	private bool Started;
	private Button lastToolSelected;
	private bool Hidden;

	public void Awake() {
		trans = this.transform;
		toggleButton = false;
	}
		
	private void Start() {
		
		if (Started)
			return;
		
		base.Start();
 
		trans.parent = GuiController.Instance.transform;
		toolController.SelectTool(null, true);
		this.selectedToolButton = null;
		
		this.Started = true;
	}
	
	public override void Show() {
		
		view.Show();
		
		// On a later Show, the food tool is reselected only if a button was selected when the bar
		// was last hidden.
		if (Started && lastToolSelected != null) {
			toolController.SelectTool(foodTool, true);
		}
		Hidden = false;
	}
	
	public override void Hide() {
		lastToolSelected = selectedToolButton;
		selectedToolButton = null;
		view.Hide();
		Hidden = true;
	}
	
	private void Update() {
		
		if (Hidden)
			return;
		
		if (foodTool.dragFood != null) {
			
			Vector2 pos = foodTool.FoodTouchPosition();
			
			Ray camRay = GuiController.Instance.GuiCamera.ScreenPointToRay(pos);
			
			if (selectedToolButton != null) {
				
				// Tests the GUI camera ray through the food's touch position against the selected
				// button's collider bounds.
				if (selectedToolButton.collider.bounds.IntersectRay(camRay)) {
					
					STTouch touch = toolController.ReleaseTouch();
					
					if (touch != null) {
						
						pressedTool = selectedTool;
						pressedToolButton = selectedToolButton;
						
						touch.HolderLayer = 42;
						pressedToolButton.CaptureTouch(touch);
						
						foodTool.ReleaseFood();
						selectedToolButton = null;
						
					}
				}
			}
		}
		
		// Drag-outs are checked for all buttons before presses, and only one button is handled per
		// frame.
		if (view.BlueBerryToolButton.OnPressOut) {
			OnFoodButtonOut(view.BlueBerryToolButton);
		} else if (view.MushroomToolButton.OnPressOut) {
			OnFoodButtonOut(view.MushroomToolButton);
		} else if (view.RedBerryToolButton.OnPressOut) {
			OnFoodButtonOut(view.RedBerryToolButton);
		} else if (view.AcornToolButton.OnPressOut) {
			OnFoodButtonOut(view.AcornToolButton);
		} else if (view.FishToolButton.OnPressOut) {
			OnFoodButtonOut(view.FishToolButton);
		} else if (view.RedBerryToolButton.OnPress) {
			OnFoodButtonDown(view.RedBerryToolButton);
		} else if (view.BlueBerryToolButton.OnPress) {
			OnFoodButtonDown(view.BlueBerryToolButton);
		} else if (view.MushroomToolButton.OnPress) {
			OnFoodButtonDown(view.MushroomToolButton);
		} else if (view.AcornToolButton.OnPress) {
			OnFoodButtonDown(view.AcornToolButton);
		} else if (view.FishToolButton.OnPress) {
			OnFoodButtonDown(view.FishToolButton);
		} else if (selectedToolButton is FoodButton) {		
			
			FoodButton fb = selectedToolButton as FoodButton;
			// The selection clears once the tool is done and the button is empty. It also clears
			// on a release that neither selected nor dragged.
			if (foodTool.HasFinished && !fb.HasFood) {
				selectedToolButton = null;
			}
			
			if (! buttonSelected && fb.OnPressRelease && ! draggedOut) {
				selectedToolButton = null;
			}
			
			if (fb.OnPressRelease) {
				draggedOut = false;
				buttonSelected = false;
			}
		}
	}
	
	private void OnFoodButtonDown(FoodButton button) {
		if (foodTool.HasFinished) {
			
			foodTool.SelectFood(button.FoodCategory);
			draggedOut = false;
			toolController.SelectTool(foodTool, true);
			selectedToolButton = button;
			
		}
	}
	
	private void OnFoodButtonOut(FoodButton button) {
		
		if (! (button == pressedToolButton || button == selectedToolButton) || ! foodTool.HasFinished)
			return;
		
		// draggedOut keeps later out events of the same press from starting a second drag.
		// ReleaseTouch makes the button's state go to RELEASED.
		if (! draggedOut) {
			selectedToolButton = button;
			toolController.BeginDrag(button.touch);
			button.ReleaseTouch();
		}
		draggedOut = true;
	}
}
