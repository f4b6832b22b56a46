/*
 * GuiElement holding the five food buttons. It enables them after its own Show and disables them
 * after its own Hide, and enabling a FoodButton also starts its short rock.
 */
using UnityEngine;

public class FoodBarView : GuiElement {
	
	public FoodButton RedBerryToolButton;
	public FoodButton BlueBerryToolButton;
	public FoodButton MushroomToolButton;
	public FoodButton AcornToolButton;
	public FoodButton FishToolButton;
	
	public virtual void Show() {
		
		base.Show();
		
		RedBerryToolButton.Enable();
		BlueBerryToolButton.Enable();
		MushroomToolButton.Enable();
		AcornToolButton.Enable();
		FishToolButton.Enable();

	}
	
	public virtual void Hide() {
		
		base.Hide();
		
		RedBerryToolButton.Disable();
		BlueBerryToolButton.Disable();
		MushroomToolButton.Disable();
		AcornToolButton.Disable();
		FishToolButton.Disable();

	}
}
