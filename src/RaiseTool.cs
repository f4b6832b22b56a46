/*
 * Sculpts terrain along a touch stroke. Each Begin or Continue maps the touch to the map and
 * disturbs nearby animals. Once the point has moved more than DistanceThreshold since the last
 * call, it raises terrain (or lowers it with negative Strength) at a spot pushed ahead in the
 * direction of movement. It marks dirt or water depending on height against the water level, keeps
 * a land or water loop sound playing and asks the bio grid to spawn animals. touchLastTouch
 * carries the previous point from call to call.
 */
using UnityEngine;

public class RaiseTool : NatureTool
{
    public AnimalPopulation AnimalPopulation;
    
    public float Radiance = 1;
    public float Strength = 1;
    [Range(0, 1)]
    public float SmoothStrength = 0.5f;
    [Range(0, 1)]
    public float Resistance = 0.5f;
    public float FingerOffset = 8;
    public float DistanceThreshold = 0.1f;

    private Vector3 touchLastTouch;
    private SASource loopSrc, loopWaterSrc;

    public override void Begin(STTouch touch)
    {
        // Seeding the last point with the first one gives Raise a zero distance, so the first call
        // of a stroke touches animals but does not sculpt.
        touchLastTouch = toolController.ScreenToMapPosSafe(touch.Position);
        Raise(touch);
    }
    
    public override void Continue(STTouch touch)
    {
        Raise(touch);
    }

    public override void End()
    {
        touchLastTouch = Vector2.zero;
    }

    void Raise(STTouch touch)
    {
        var worldPos = toolController.ScreenToMapPosSafe(touch.Position);
        // A zero vector is treated as no map hit, so nothing happens and the last point is kept.
        if (worldPos == Vector3.zero) return;

        InteractWithAnimals(worldPos);

        Vector3 direction = worldPos - touchLastTouch;
        float distance = direction.magnitude;
        if (distance > DistanceThreshold)
        {
            direction.Normalize();

            // --- Water ---
            bool isWater = false;
            Vector3 waterPos = Vector3.zero;
            if (worldPos.y > NatureController.Instance.WaterLevel)
            {
                DirtMarker.Instance.MarkAtPos(worldPos);
            }
            else
            {
                isWater = true;
                waterPos = toolController.ScreenToMapWaterPos(touch.Position);
                WaterMarker.Instance.MarkAtPos(waterPos);
            }
            // --- Water End ---
            float distanceStregth = Mathf.Clamp01(distance/2);
            direction *= FingerOffset * distanceStregth;
            Vector3 newFinger = toolController.PosSafe(worldPos + direction);
            Debug.DrawRay(newFinger, direction, Color.blue, 0.1f);
            NatureLib.ToolRaise(new Vector2(newFinger.x,newFinger.z),Radiance,Strength * distanceStregth,SmoothStrength,this.Resistance);
            // --- Sound ---

            if (!isWater)
            {
                if (Strength < 0)
                {
                    loopSrc = SimplyAudio.Instance.PlayLoop(AudioHub.Instance.DigLoop, worldPos, loopSrc);
                }
                else
                {
                    loopSrc = SimplyAudio.Instance.PlayLoop(AudioHub.Instance.RaiseLoop, worldPos, loopSrc);
                }
                
            }
            else
            {
                loopWaterSrc = SimplyAudio.Instance.PlayLoop(AudioHub.Instance.WaterLoop,waterPos, loopWaterSrc);
            }

            // --- Sound End---
            BioGrid.Instance.SpawnAnimals(worldPos, AnimalPopulation);
        }

        // Updated on every call, so the threshold applies to movement per call: a drag slower than
        // DistanceThreshold per call never sculpts.
        touchLastTouch = worldPos;
    }

    public override void Selected(bool selectedByUser)
    {
        if(selectedByUser)
            SimplyAudio.Instance.PlayEffect(AudioHub.Instance.SelectMountain);
    }
}
