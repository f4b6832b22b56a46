/*
 * Shows a marker at a world position by turning emission on for all child particle systems in one
 * LateUpdate and off in the next. Emission therefore stays on only while MarkAtPos keeps being
 * called every frame.
 */
using UnityEngine;

public class GrowMarker : SingleBehaviour<GrowMarker>
{
    private Transform trans;

    private ParticleSystem[] parts;

    void Start()
    {
        trans = transform;
        parts = GetComponentsInChildren<ParticleSystem>();
    }

    private bool turnOffFalg;
    private bool turnOnFalg;
    void LateUpdate()
    {
        // The on branch is checked first, so a call each frame keeps emission enabled; one frame
        // without a call turns it off.
        if (turnOnFalg)
        {
            foreach (var part in parts)
            {
                part.enableEmission = true;
            }
            turnOnFalg = false;
            turnOffFalg = true;
        }
        else if (turnOffFalg)
        {
            foreach (var part in parts)
            {
                part.enableEmission = false;
            }
            turnOffFalg = false;
        }
    }

    public void MarkAtPos(Vector3 worldPos)
    {
        trans.position = worldPos;
        turnOnFalg = true;
        turnOffFalg = false;
    }
}
