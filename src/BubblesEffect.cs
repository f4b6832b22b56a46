/*
 * Moves one particle system to a given point and, after two end-of-frame waits, emits a small
 * random burst of particles there.
 */
using UnityEngine;
using System.Collections;

public class BubblesEffect : SingleBehaviour<BubblesEffect> {

    Transform trans;
    bool fireFlag;
    
    void Start() {
        this.trans = this.transform;
    }

    internal void Fire(Vector3 p) {
        StartCoroutine(FireCO(p));
    }

    IEnumerator FireCO(Vector3 p) {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        this.trans.position = p;
        // Integer Random.Range excludes its upper bound, so each burst emits 1 to 4 particles.
        this.particleSystem.Emit(Random.Range(1, 5));
    }
}
