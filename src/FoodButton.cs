/*
 * Button for one food category that shows the inventory count as a row of indicators, lifts the
 * top indicator while pressed and rocks its box. Update polls FoodInventoryController each frame
 * and refreshes the indicators when the count changes. Timers drive the box motion. HasFood reads
 * the last polled count.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class FoodButton : Button {
	
	public FoodCategory FoodCategory;
	
	private FoodInventoryController foodController;
	
	private int prevValue;
	
	public List<Transform> FoodIndicators;
	
	public Transform FoodBox;
	
	public Transform MovableBox;
	
	private Vector3[] originalIndicatorPositions;

	private Transform currentFood;	
	private Vector3 originalFoodPosition;
	private Vector3 targetFoodPosition;
	private Vector3 targetBoxScale;

	private Vector3 boxOriginalPosition;
	private Quaternion boxOriginalRotation;
	
	private float shakeMaxTime = 0.5f;
	private float shakeTimer = 0f;
	
	private float rotateMaxTime = 0.3f;
	private float rotateTimer = 0f;
	private int rotateDirec = 1;
	
	private void Start() {
		base.Start();
		
		this.foodController = FoodInventoryController.Instance;
		prevValue = this.foodController.Count(FoodCategory);
		
		originalIndicatorPositions = new Vector3[FoodIndicators.Count];
		for (int i = 0; i < originalIndicatorPositions.Length; i++) {
			originalIndicatorPositions[i] = FoodIndicators[i].localPosition;
		}
		
		UpdateFoodIndicators(prevValue);
		
		boxOriginalPosition = MovableBox.transform.localPosition;
		boxOriginalRotation = FoodBox.localRotation;
	}

	public override void Enable () {
		base.Enable();
		
		StartCoroutine(WaitAndRumble());
	}
	
	private IEnumerator WaitAndRumble() {
		yield return new WaitForSeconds(0.2f);
		// 0.2 s after enabling, the box rocks once in a random direction.
		rotateTimer = rotateMaxTime;
		rotateDirec = UnityEngine.Random.Range(0f, 1f) < 0.5f ? -1 : 1;
	}
	
	private void Update() {
		
		int count = foodController.Count(FoodCategory);

		if (! count.Equals(prevValue)) {
			UpdateFoodIndicators(count);
		}
		
		prevValue = count;
		
		if (OnPressOut) {
			currentFood = null;
		}
		
		FoodTool ftool = ToolController.Instance.currentTool as FoodTool;
		
		if (currentFood != null) {
			// The top indicator lifts only while pressed on an active bar with a finished food
			// tool; otherwise it eases back.
			Vector3 targetPosition = Pressed && ToolBarActive && ftool != null && 
				ftool.HasFinished ? targetFoodPosition : originalFoodPosition;
			
			currentFood.localPosition = Vector3.Lerp(
				currentFood.localPosition, targetPosition, Time.deltaTime * 20f);
		}
		
		// The box squashes to a y scale of 0.9 while pressed with food. Otherwise it returns
		// toward targetBoxScale at one unit per second.
		Vector3 target = (Pressed && this.ToolBarActive && currentFood != null) ? Vector3.one-(Vector3.up*0.1f) : targetBoxScale;
		this.FoodBox.localScale = Vector3.MoveTowards(this.FoodBox.localScale, target, Time.deltaTime);
		
		if (OnPress) {
			this.UpdateFoodIndicators(count);
			
			// Pressing an empty box rocks it and fires dust, unless it is already rocking or the
			// food tool has released food.
			if (prevValue == 0 && rotateTimer == 0 && (ftool == null || ! ftool.HasReleasedFood)) {
				rotateTimer = rotateMaxTime;
				FoodBoxDust.Instance.Fire(trans.position + Vector3.up * 0.25f);
			}
		} 
		
		if (shakeTimer > 0) {
			shakeTimer = Mathf.Max(0, shakeTimer - Time.deltaTime);
			
			if ((shakeTimer * 10f) % 5f < 2.5f) {
				float shakeAmount = 0.1f * (shakeTimer / shakeMaxTime);
				
				this.MovableBox.localPosition = boxOriginalPosition + new Vector3(
					UnityEngine.Random.Range(-shakeAmount, shakeAmount), 0f,
					UnityEngine.Random.Range(-shakeAmount, shakeAmount)
				);
			}
		}
		
		if (rotateTimer > 0) {
			rotateTimer = Mathf.Max(0, rotateTimer - Time.deltaTime);
			
			// Motion applies only when rotateTimer * 10 mod 5 is below 2.5. A 0.3 s rock therefore
			// skips its first 0.05 s (3.0 mod 5) and runs from 0.25 s down. The final frame at
			// timer 0 gives sin 0, which puts the box back at its original position.
			if ((rotateTimer * 10f) % 5f < 2.5f) {
				this.MovableBox.localPosition = boxOriginalPosition + Vector3.up * (0.1f * Mathf.Sin(Mathf.Lerp(0f, Mathf.PI, rotateTimer / rotateMaxTime)));
				// The target tilt ping-pongs between -5 and 5 degrees about z and is approached at
				// 40 degrees per second.
				this.FoodBox.localRotation = Quaternion.RotateTowards(FoodBox.localRotation, boxOriginalRotation * Quaternion.Euler(0, 0, rotateDirec * (-5f + Mathf.PingPong(Time.time * 100f, 10f))), Time.deltaTime * 40f);
			}
		} else {
			this.FoodBox.localRotation = Quaternion.RotateTowards(FoodBox.localRotation, boxOriginalRotation, Time.deltaTime * 100f);
		}
	}

	private void UpdateFoodIndicators(int foodNumber) {
		
		int i = 0;
		FoodIndicators.ForEach((trans) => {
			trans.gameObject.SetActive(i < foodNumber);
			i++;
		});

		if (currentFood != null) {
			currentFood.localPosition = originalFoodPosition;
		}
		
		// Picks the top visible indicator. With 5 indicators, 3 food gives index 2, 0 food gives
		// index 0, and 8 food gives index 4.
		int index = Mathf.Clamp(foodNumber-1, 0, FoodIndicators.Count-1);
		currentFood = FoodIndicators[index];
		originalFoodPosition = originalIndicatorPositions[index];
		targetFoodPosition = originalFoodPosition + Vector3.up*0.3f;
		targetBoxScale = Vector3.one;
		
		FoodBox.localScale = Vector3.one - (Vector3.up*0.2f);
		// Outside a press, a count change rocks the box and starts the indicator raised, so Update
		// eases it back down.
		if (! OnPressOut && ! OnPress) {
			rotateTimer = rotateMaxTime;
			rotateDirec = UnityEngine.Random.Range(0f, 1f) < 0.5f ? -1 : 1;
			currentFood.localPosition = targetFoodPosition;
		}
	}

	
	public bool HasFood {
		get {
			return prevValue > 0;
		}
	}
	
}
