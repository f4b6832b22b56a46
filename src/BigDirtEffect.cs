/*
 * Moves a shared dirt particle system to a point at once, then starts it after two end-of-frame
 * waits.
 */
using UnityEngine;
using System.Collections;

public class BigDirtEffect : SingleBehaviour<BigDirtEffect>
{
    private Transform trans;
    private ParticleSystem part;

    private bool fireFlag;

    void Start()
    {
        trans = transform;
        part = particleSystem;
    }

    internal void Fire(Vector3 p)
    {
        // The position is set before waiting, so a second call in the same frame moves the pending
        // play too.
        trans.position = p;
        StartCoroutine(FireCO());
    }

    private IEnumerator FireCO()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        part.Play();
    }

}
