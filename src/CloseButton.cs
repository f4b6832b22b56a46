/*
 * Button that is shown and hidden through a GuiElement and closes the current tool bar when
 * released.
 */
using UnityEngine;

public class CloseButton : Button {
	
	public GuiElement guiElem;
	
	/// <summary>
	/// Subscribes its own handlers instead of calling Button.Start. With no mouse-in handler,
	/// OnPressIn never becomes true.
	/// </summary>
	public void Start() {
		
		this.TouchButton.MainCamera = GuiController.Instance.GuiCamera;
		this.TouchButton.OnSTColliderButtonRelease += OnReleaseDelegate;
		this.TouchButton.OnSTColliderButtonCancel  += OnCancelDelegate;
		this.TouchButton.OnSTColliderButtonPress   += OnPressDelegate;
		TouchButton.OnSTColliderButtonMouseout     += OnMouseoutDelegate;			
		
	} 
	
	public void Show() {
		
		guiElem.Show();
		Enable();
		
	}
	
	public void Hide() {
		
		guiElem.Hide();
		Disable();
		
	}
	
	protected void OnReleaseDelegate(STColliderButton button, STTouch touch) {
		OnPressReleaseDelegate(button, touch);
		GuiController.Instance.CloseCurrentToolBar();
	}
	
}
