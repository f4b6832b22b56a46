/*
 * Emits ten particles tinted with a given colour at a point, applying both to the shared emitter
 * only after two end-of-frame waits.
 */
using UnityEngine;
using System.Collections;

public class EatIntenceEffect : SingleBehaviour<EatIntenceEffect>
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

        // Setting position and colour just before the burst keeps separate fires from mixing each
        // other's values.
        trans.position = p;
        part.startColor = color;
        part.Emit(10);
    }
}
