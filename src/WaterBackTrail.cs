/*
 * Moves this object's particle system to a given point and plays it, two end-of-frame waits after
 * each Fire call.
 */
using UnityEngine;
using System.Collections;

public class WaterBackTrail : SingleBehaviour< WaterBackTrail > {
    Transform	trans;
    bool	fireFlag;

	public WaterBackTrail(){}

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
