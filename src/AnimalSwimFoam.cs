/*
 * Plays one shared foam particle system at a swim point, turned by a yaw in degrees and sized from
 * a radius, after waiting two end-of-frame yields.
 */
using UnityEngine;
using System.Collections;

public class AnimalSwimFoam : SingleBehaviour<AnimalSwimFoam>
{
    private Transform trans;
    private ParticleSystem part;

    private bool fireFlag;

    void Start()
    {
        trans = transform;
        part = particleSystem;
    }

    internal void Fire(Vector3 p, float radius, float rotY)
    {
        StartCoroutine(FireCO(p, radius, rotY));
    }

    private IEnumerator FireCO(Vector3 p, float radius, float rotY)
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        trans.position = p;

        part.startRotation = rotY * Mathf.Deg2Rad;
        // Foam start size is a fifth of the radius: radius 5 gives size 1.
        part.startSize = radius * 0.2f;
        part.Play();
    }
}
