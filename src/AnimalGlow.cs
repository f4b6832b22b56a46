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
        // Emission waits for the end of the frame; the shared emitter moves to p only then, so two
        // fires in one frame each emit at their own point.
        yield return new WaitForEndOfFrame();

        trans.position = p;
        part.Emit(1);
    }
}
