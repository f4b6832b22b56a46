using UnityEngine;

/// <summary>
/// The scene's sound assets in one place: the tools, the view switches and the animals play them
/// through SimplyAudio. An empty slot plays nothing.
/// </summary>
public class AudioHub : SingleBehaviour<AudioHub> {
	public SAEffect SelectMountain;
	public SAEffect SelectDig;
	public SAEffect SelectTreeTool;
	public SAEffect SelectTreeType;
	public SAEffect SelectAxe;
	public SAEffect SelectMagnifier;
	public SAEffect SelectCamera;
	public SALoop RaiseLoop;
	public SALoop DigLoop;
	public SALoop WaterLoop;
	public SALoop TreeGrowLoop;
	public SALoop TreeGrowLoopDay;
	public SAEffect TreePlanted;
	public SAEffect PlantTreeInWater;
	public SAEffect TreeMaxGrows;
	public SAEffect Ruzzle;
	public SALoop CutSwish;
	public SAEffect CutTree;

	public SAEffect ZoomIn;
	public SAEffect ZoomBack;
	public SAEffect PutBackMagnifier;
	public SAEffect TakePhoto;

	public SAEffect AnimalGrow;
	public SAEffect AnimalFullGrow;
	public SAEffect AnimalSleeping;
	public SAEffect AnimalSplash;
	public SAEffect AnimalSuprised;
	public SAEffect AnimalSwim;
	public SAEffect FootStepHeavy;
	public SAEffect FootStepLight;
	public SAEffect FootStepSnow;
	public SAEffect NewAnimalAppeardBoom;
	public SAEffect NewAnimalAppeardSwish;
	public SAEffect FoodEatDislikeEffect;
	public SAEffect NoFoodLeft;
}
