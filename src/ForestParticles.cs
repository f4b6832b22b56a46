/*
 * Moves the forest particle emitter to a point at once and emits EmitAmount particles at the end
 * of that frame.
 */
using UnityEngine;
using System.Collections;

public class ForestParticles : SingleBehaviour<ForestParticles>
{
    private Transform trans;
    private ParticleSystem part;
    public int EmitAmount = 4;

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
        trans.position = p;

        yield return new WaitForEndOfFrame();

        // EmitAmount is read only after the wait, so a change made before then applies to the
        // pending burst.
        part.Emit(EmitAmount);
    }
}
