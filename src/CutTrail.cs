/*
 * Drags a trail renderer 2 units above the map positions given to GoTo and hides it once 0.4
 * seconds pass without a move.
 */
using UnityEngine;

public class CutTrail : SingleBehaviour<CutTrail>
{
    private Transform trans;
    private TrailRenderer trail;

    void Start()
    {
        trans = transform;
        trail = GetComponent<TrailRenderer>();
    }

    private float lastGoto;
    private Vector3 lastPos;
    void Update()
    {
        if (Time.time - lastGoto > 0.4f)
        {
            trail.enabled = false;
        }
    }

    internal void GoTo(Vector3 mapPos)
    {
        mapPos.y += 2;
        // Moves under 0.4 units are ignored and do not refresh the timer, so holding still also
        // lets the trail switch off.
        if ((lastPos - mapPos).magnitude < 0.4f)
            return;

        trans.position = lastPos = mapPos;
        trail.enabled = true;
        lastGoto = Time.time;
    }
}
