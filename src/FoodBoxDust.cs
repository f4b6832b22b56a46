/*
 * Shows a dust burst at a food box position and plays the no-food-left sound at once, while the
 * ten particles come after two end-of-frame waits.
 */
using UnityEngine;
using System.Collections;

public class FoodBoxDust : SingleBehaviour<FoodBoxDust> {

    Transform trans;
    bool fireFlag;
    
    void Start() {
        this.trans = this.transform;
    }

    internal void Fire(Vector3 p) {
        this.trans.position = p;
        StartCoroutine(FireCO());
        SimplyAudio.Instance.PlayEffect(AudioHub.Instance.NoFoodLeft);
    }

    IEnumerator FireCO() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        this.particleSystem.Emit(10);
    }
}
