/*
 * Moves the pick-food effect to a point at once and, after two end-of-frame waits, starts every
 * particle system in its hierarchy.
 */
using UnityEngine;
using System.Collections;

public class PickFoodEffect : SingleBehaviour<PickFoodEffect>
{
    private Transform trans;
    private ParticleSystem[] parts;

    private bool fireFlag;

    void Start()
    {
        trans = transform;
        parts = GetComponentsInChildren<ParticleSystem>();
    }

    internal void Fire(Vector3 p)
    {
        // Position is stored right away, so two fires in one frame both play where the later one
        // points.
        trans.position = p;
        StartCoroutine(FireCO());
    }

    private IEnumerator FireCO()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        foreach (var part in parts)
        {
            part.Play();
        }
    }

}
