/*
 * After a delay in seconds, plays a boom sound at a point, moves the effect there and, at the end
 * of that frame, starts every particle system in its hierarchy.
 */
using UnityEngine;
using System.Collections;

public class BoomEffect : SingleBehaviour<BoomEffect>
{
    ParticleSystem[] parts;
    private Transform trans;
    private ParticleSystem myPart;

    void Start()
    {
        trans = transform;
        // GetComponentsInChildren also returns a system on this object itself, so a root emitter
        // is included.
        parts = gameObject.GetComponentsInChildren<ParticleSystem>();
    }

    internal void Fire(Vector3 p, float delay)
    {
        StartCoroutine(FireCO(p, delay));
    }

    private IEnumerator FireCO(Vector3 p, float delay)
    {
        yield return new WaitForSeconds(delay);

        SimplyAudio.Instance.PlayEffect(AudioHub.Instance.NewAnimalAppeardBoom, p);

        trans.position = p;

        yield return new WaitForEndOfFrame();

        foreach (var part in parts)
        {
            part.Play();
        }
    }
}
