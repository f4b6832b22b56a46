/*
 * Plays a cut sound and bursts ten particles at a hit point, turning the holder so its up axis
 * follows the surface normal.
 */
using UnityEngine;

public class CutEffect : SingleBehaviour<CutEffect>
{
    public Transform Holder;
    private ParticleSystem part;

    void Start()
    {
        part = particleSystem;
    }

    internal void Fire(Vector3 p, Vector3 normal)
    {
        SimplyAudio.Instance.PlayEffect(AudioHub.Instance.CutTree, p);
        Holder.position = p;
        Holder.rotation = Quaternion.FromToRotation(Vector3.up, normal);
        part.Emit(10);
    }
}
