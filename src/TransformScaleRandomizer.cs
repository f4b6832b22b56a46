/*
 * Stores each listed transform's starting scale at start and multiplies it by the animal's bone
 * scale for the chosen type. UpdateScale reapplies that product from the stored originals, so it
 * needs Start to have run.
 */
using UnityEngine;

public class TransformScaleRandomizer : MonoBehaviour {
	
	public TransformType type;
	public Transform[] Transforms;

	public AnimalGameObject animalGameObject;
	
	private Vector3[] orgScales;
	
	void Start () {
		orgScales = new Vector3[Transforms.Length];
		for(int i = 0; i < Transforms.Length; i++) {
			orgScales[i] = Transforms[i].localScale;
			Transforms[i].localScale = orgScales[i] * animalGameObject.BoneScaleFor(type);
		}
	}
	
	public void UpdateScale () {
		for(int i = 0; i < Transforms.Length; i++) {
			Transforms[i].localScale = orgScales[i]*animalGameObject.BoneScaleFor(type);
		}
	}
}
