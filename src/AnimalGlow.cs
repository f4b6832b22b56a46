using UnityEngine;
using System.Collections;

public class AnimalGlow : SingleBehaviour<AnimalGlow>
{
    private Transform trans;
    private ParticleSystem part;
    public int FrameEmission = 4;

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

        // Emission waits for the end of the frame in which it moved, so the particle appears at p.
        yield return new WaitForEndOfFrame();

        part.Emit(1);
    }
}
