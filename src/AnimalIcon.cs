/*
 * Nudges an icon upward when a spawn of its own animal category is reported, then lets it settle
 * back.
 */
using UnityEngine;

public class AnimalIcon : MonoBehaviour {
	public AnimalCategory Animal;
	private float blend;
	private Transform trans;
	private Vector3 originalPos;
	void Start () {
		AnimalController.Instance.OnAnimalSpawned += HandleOnAnimalSpawned;
		trans = transform;
		originalPos = trans.localPosition;
	}

	void HandleOnAnimalSpawned (AnimalCategory animal) {
		if (animal == Animal) {
			blend = 0.6f;
		}
	}

	void Update () {
		// At 2 units per second, a bump of 0.6 fades back to 0 in 0.3 seconds, and the eased value
		// sets how far toward 0.1 units up the icon sits.
		blend = Mathf.MoveTowards(blend, 0, Time.deltaTime * 2);
		trans.localPosition = Vector3.Lerp(originalPos, originalPos + Vector3.up * 0.1f, Ease.SineEaseOut(blend, 0, 1, 1));
	}
}
