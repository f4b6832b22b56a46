/*
 * Bursts ten particles of a given colour at a point; the shared emitter takes position and colour
 * only after two end-of-frame waits.
 */
using UnityEngine;
using System.Collections;

public class EatEffect : SingleBehaviour<EatEffect>
{
    private Transform trans;
    private ParticleSystem part;

    private bool fireFlag;

    void Start()
    {
        trans = transform;
        part = particleSystem;
    }

    internal void Fire(Vector3 p, Color color)
    {
        StartCoroutine(FireCO(p, color));
    }

    private IEnumerator FireCO(Vector3 p, Color color)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Each coroutine applies its own position and colour right before emitting, so overlapping
        // fires keep their own values.
        trans.position = p;
        part.startColor = color;
        part.Emit(10);
    }
}
