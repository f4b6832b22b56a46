/*
 * Plays this object's particle system at a given point, two end-of-frame waits after each Fire
 * call; overlapping calls each run their own coroutine.
 */
using UnityEngine;
using System.Collections;

public class WaterPaddlingEffect : SingleBehaviour< WaterPaddlingEffect > {
    Transform	trans;
    bool	fireFlag;

    public WaterPaddlingEffect(){}

    void Start() {
	    trans	= transform;
    }

    internal void Fire( Vector3 p ){
        StartCoroutine(	FireCO( p ) );
    }

    IEnumerator FireCO(Vector3 p){
	    yield return new WaitForEndOfFrame();
	    yield return new WaitForEndOfFrame();

	    trans.position	= p;
	    particleSystem.Play();
    }
}
