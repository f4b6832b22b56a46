/*
 * Positions a dirt particle marker on the terrain, tilted to match the surface normal, and briefly
 * pulses emission on both particle systems.
 */
using UnityEngine;

public class DirtMarker : SingleBehaviour<DirtMarker> {

    Vector3 normal;
    bool turnOffFalg;
    bool turnOnFalg;

    public ParticleSystem p1, p2;
    Transform trans;

    void Start() {
        this.trans = this.transform;
    }

    /// <summary>
    /// A request turns emission on in one LateUpdate and off in the next, so each call gives
    /// roughly a one-frame pulse.
    /// </summary>
    void LateUpdate() {
        if (turnOnFalg) {
            p1.enableEmission = true;
            p2.enableEmission = true;
            turnOnFalg = false;
            turnOffFalg = true;
        }
        else if (turnOffFalg) {
            p1.enableEmission = false;
            p2.enableEmission = false;
            turnOffFalg = false;
        }
    }

    public void MarkAtPos(Vector3 worldPos) {

        NatureLib._GetNormal(worldPos.x, worldPos.z, ref normal);
        trans.rotation = Quaternion.FromToRotation(Vector3.up, normal);
        // Sinks the marker two units into the ground, opposite the surface normal.
        trans.position = worldPos - normal * 2;

        turnOnFalg = true;
    }
}
