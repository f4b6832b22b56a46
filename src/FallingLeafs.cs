/*
 * Moves the leaf emitter to a point at once and emits EmitAmount particles at the end of that
 * frame.
 */
using UnityEngine;
using System.Collections;

public class FallingLeafs : SingleBehaviour<FallingLeafs>
{
    private Transform trans;
    private ParticleSystem part;
    public int EmitAmount = 4;
    public float OffsetY = 1;

    void Start()
    {
        trans = transform;
        part = particleSystem;
    }

    internal void Fire(Vector3 p)
    {
        StartCoroutine(FireCO(p));
    }

    private IEnumerator FireCO(Vector3 p)
    {
        // Moving before the yield means a later call in the same frame drags earlier bursts to its
        // point.
        trans.position = p;

        yield return new WaitForEndOfFrame();

        part.Emit(EmitAmount);
    }
}
