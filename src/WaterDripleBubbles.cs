/*
 * Emits a burst of particles at a given point, two end-of-frame waits after each Fire call.
 */
using UnityEngine;
using System.Collections;

public class WaterDripleBubbles : SingleBehaviour< WaterDripleBubbles > {
    Transform	trans;
    bool	fireFlag;

    public WaterDripleBubbles(){}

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
		// The integer overload of Random.Range excludes its maximum, so each burst is 1 to 4
		// particles.
		particleSystem.Emit( Random.Range( 1, 5 ) );
    }
}
