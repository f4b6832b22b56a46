/*
 * Moves a shared food-drop effect to a point at once and, after two end-of-frame waits, starts
 * every particle system in its hierarchy.
 */
using UnityEngine;
using System.Collections;

public class DropFoodEffect : SingleBehaviour<DropFoodEffect>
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
        // Only one position is held, so two fires in one frame both play at the later point.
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
