/*
 * Holds one placed tree: its transform for mesh combining, its growth state and its bird perches.
 * Construction registers the stem collision pointer, starts the tree at a quarter of MaxGrowth and
 * gives it a slight random tilt. Each Update either plays the cut-down fall or runs growth, easing
 * scale toward Growth and sinking small trunks. Growth also decays a tree that is small or below
 * water, unless Grow ran since the last Update. Update returns false once a fall is nearly done or
 * decay passes DeathLimit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is used to store and transform the tree model in the scene.
/// </summary>
public class TreeObjectInstance : NatureObjectInstance
{
    public NatureObject MasterObject;
    /// <summary>
    /// Hides the base member of the same name, so code holding a NatureObjectInstance reference
    /// reads the base one, not this field.
    /// </summary>
    public new float Growth = 0.15f;
    public float DeathLimit = 0.13f;
    private bool growFlag = false;
    public float DegrowStrength = 1;
    /// <summary>
    /// Trees with Growth below this, or standing below the water level, decay.
    /// </summary>
    public float DegrowLimit = 0.65f;
    /// <summary>
    /// Seconds of grace after a Grow call before decay starts.
    /// </summary>
    public float DegrowDelay = 0.72f;
    public float MaxGrowth = 1;
    public TreeBrush OriginTreeBrush = null;

    public float Fade = 1;
    public int Density = 0;

    public List<FlyerBehaviour> birds = new List<FlyerBehaviour>();

    float degrowTimer = 0.0F;

    /// <summary>
    /// Vertical sink applied only in UpdateTransform.
    /// </summary>
    Vector3 Offset;
    Vector3 OrgRot;

    float targetGrowth, waterLevel;

    IntPtr StemCollsionRefPtr;
    bool destroyed = false;
    float growPower;
    bool cutDown;
    float cutTimer;
    Quaternion targetRot, orgRot;
    Vector3 orgScale, toPos;
    float cutDuration;

    public Vector3 orgPos;

    public TreeObjectInstance(NatureObject masterObject, Vector3 positions, Quaternion rotation, IntPtr collsionRefPtr, IntPtr stemCollsionRefPtr)
        : base(positions, Vector3.one, rotation, collsionRefPtr, masterObject.StemRadius)
    {
        MasterObject = masterObject;
        OrgRot = Rotation.eulerAngles;
        Offset = Vector3.zero;
        // Scale starts near zero, so Update eases the tree up from almost nothing.
        Scale = Vec3.Uniform(0.001f);

        orgPos = this.Positions;

        this.StemCollsionRefPtr = stemCollsionRefPtr;

        // The pointer is truncated to an int key; Destroy removes the entry with the same
        // conversion.
        CollisionRefObject.objectRegister.Add(unchecked((int)this.StemCollsionRefPtr.ToInt64()), this);

        // degrowTimer starts at zero, so with defaults a new tree (0.25, below DegrowLimit 0.65)
        // shrinks from its first Update unless Grow runs. At DegrowStrength 1 it would reach
        // DeathLimit 0.13 in about 0.12 seconds.
        targetGrowth = MaxGrowth * 0.25f;
        Growth = targetGrowth;
        waterLevel = NatureController.Instance.WaterLevel;
        float maxDegree = 0.85f;
        // Adds up to 0.85 degrees of random tilt on X and Z; adding 360 on Y keeps the same
        // heading.
        Rotation = Quaternion.Euler(OrgRot.x + rnd(-maxDegree,maxDegree),OrgRot.y + 360, OrgRot.z + rnd(-maxDegree, maxDegree));

        // One slot per perch; a non-null entry is the bird holding it.
        usedPlacements = new FlyerBehaviour[masterObject.BirdPlacements.Length];
    }

    float rnd(float p1, float p2)
    {
        return UnityEngine.Random.Range(p1, p2);
    }
    /// <summary>
    /// Maps a local point to world space as scale after rotation plus
    /// position; Offset is not included, so perches ignore the sink offset.
    /// </summary>
    public Vector3 TransformPoint(Vector3 pos)
    {
        return Vec3.UnitaryMul(Scale, Rotation * (pos)) + Positions;
    }
    public Quaternion TransformRotation(Quaternion rotation)
    {
        return Rotation * rotation;
    }

    public float GetBirdPlacementAltitude (Vector3 pos)
    {
        // Height of a perch above the tree's position, after scale and rotation, without the
        // position itself.
        return (Vec3.UnitaryMul(Scale, Rotation * (pos))).y;
    }

    public void GrowTo(float growth){
        
        // Clamps to 0..MaxGrowth (e.g. 1.4 becomes 1) and sets the scale at once, without easing.
        targetGrowth = Mathf.Clamp(growth, 0, MaxGrowth);
        Growth = targetGrowth;
        Scale = new Vector3(Growth, Growth, Growth);

        UpdateTransform();
    }

    public bool Grow()
    {
        if (Growth >= MaxGrowth)
            return false;

        // growPower builds up over calls and is never reset. Example: called every frame at 60
        // fps, it passes 0.12 on the 8th call (8/60 ≈ 0.133), and Growth then jumps to MaxGrowth.
        growPower += growSpeed * Time.deltaTime;

        if(growPower > 0.12F){
            Growth = MaxGrowth;
        Segment.ObjectUpdated(this);
        SimplyAudio.Instance.PlayEffect(AudioHub.Instance.TreeMaxGrows, Positions);
            return true;
        }

        // Until then, each call restarts the decay delay and sets growFlag, so the next Update
        // skips decay and uses the slower easing rates.
        degrowTimer = DegrowDelay;
        growFlag = true;
        return false;
    }

    const float growSpeed = 1;

    public bool CutDown(Vector3 normal) {

        // A tree already falling refuses a second cut, and its false result tells the caller not
        // to replay the effect.
        if(this.cutDown)
        {
            return false;
        }

        this.cutDown = true;
        cutTimer = 0;
        // Turns the tree's up axis onto the fall direction, so a horizontal normal lays it flat.
        targetRot = Quaternion.FromToRotation(Vector3.up,normal);
        orgRot = Rotation;
        orgScale = Scale;
        orgPos = Positions;
        // Slides the base treeFallDst along normal, so the distance also scales with normal's
        // length.
        toPos = orgPos + (normal * treeFallDst);
        // Each fall lasts a random 0.21 to 0.42 seconds.
        cutDuration = UnityEngine.Random.Range(0.21F,0.42F);

        if(Segment != null)
        {
            Segment.ObjectUpdated(this);
        }
        return true;
    }

    const float treeFallDst = 3.5F;

    public override bool Update()
    {
        if(cutDown){
            cutTimer += Time.deltaTime;
            // Rotation, scale and position share the same eased progress of cutTimer over
            // cutDuration.
            Rotation = Quaternion.Slerp(orgRot,targetRot,Ease.SineEaseOut(cutTimer,0,1,cutDuration));
            Scale = Vector3.Lerp(orgScale, Vec3.Uniform(0.21F), Ease.SineEaseOut(cutTimer, 0, 1, cutDuration));

            Positions = Vector3.Lerp(orgPos,toPos,Ease.SineEaseOut(cutTimer, 0, 1, cutDuration));

            Segment.ObjectUpdated(this);

            // Ends the fall at 80 percent of its duration, before UpdateTransform; e.g. a
            // 0.3-second fall reports false after 0.24 seconds.
            if (cutTimer > cutDuration * 0.8F)
                return false;
            this.UpdateTransform();
        }
        else
        {
            if(!growFlag)
            {
                // Skipped for a frame in which Grow ran; otherwise a tree decays while small or
                // below water.
                if (Growth < DegrowLimit || Positions.y < waterLevel)
                {
                    degrowTimer -= Time.deltaTime;
                    if (degrowTimer <= 0)
                    {
                        // Example: at DegrowStrength 1 and 60 fps, Growth drops about 0.017 per
                        // frame.
                        Growth -= DegrowStrength * Time.deltaTime;

                        if (Growth <= DeathLimit)
                        {
                            return false;
                        }
                        Segment.ObjectUpdated(this);
                    }
                    else
                    {
                        Segment.ObjectUpdated(this);
                    }
                }
            }

            // depth is derived from how far Growth is below MaxGrowth and scales how far the trunk
            // is sunk below its position.
            float depth = Ease.QuadEaseOut(Mathf.Clamp01(1 - (Growth / MaxGrowth)), 0, 1, 1f);
            // Height eases toward Growth at rate 6 (after Grow) or 8 per second, and width follows
            // height at 4 or 6, so trees stretch up before they fill out.
            float yScale = Mathf.Lerp(Scale.y, Growth, (growFlag ? 6 : 8) * Time.deltaTime);
            float tempGrowth = Mathf.Lerp(Scale.x, yScale, (growFlag ? 4 : 6) * Time.deltaTime);

            Offset.y = -MasterObject.StemLength * yScale * depth;
            Scale = new Vector3(tempGrowth, yScale, tempGrowth);

            UpdateTransform();

            var zoomCam = ZoomViewCameraController.Instance;
            if (zoomCam != null)
            {
                // Plays the Ruzzle effect when Fade leaves 1; prevFade starts at 0, so the first
                // Update stays silent.
                if (prevFade == 1 && Fade != prevFade)
                {
                    SimplyAudio.Instance.PlayEffect(AudioHub.Instance.Ruzzle, Positions);
                }
            }

            prevFade = Fade;
            // Cleared on every Update, so Grow must keep being called to hold decay off.
            growFlag = false;
        }

        //DEBUG

        foreach (var i in MasterObject.BirdPlacements)
        {
            // Draws each perch position each frame in both branches, unless Update already
            // returned.
            Debug.DrawRay(TransformPoint(i.localPosition), Vector3.up, Color.green);
        }

        return true;
    }
    float prevFade;

    FlyerBehaviour[] usedPlacements;

    public Transform SubscribeBirdInterest(FlyerBehaviour bird)
    {
        // A destroyed tree hands out no perch.
        if (destroyed)
            return null;

        var c = MasterObject.BirdPlacements.Length;
        birds.Add(bird);


        // The scan starts at a random perch and wraps, e.g. with 4 perches and n = 2 it checks 2,
        // 3, 0, 1.
        int n = UnityEngine.Random.Range(0, c);
        for (int i = 0; i < c; i++)
        {
            int m = (n + i) % c;
            if (!usedPlacements[m])
            {
                usedPlacements[m] = bird;
                return MasterObject.BirdPlacements[m];
            }
        }

        return null;
    }

    public void UnsubscribeBirdInterest(FlyerBehaviour bird)
    {
        if (destroyed)
            return;

        var c = MasterObject.BirdPlacements.Length;
        for (int i = 0; i < c; i++)
        {
            // Only the first slot held by this bird is freed.
            if (usedPlacements[i] == bird)
            {
                usedPlacements[i] = null;
                break;
            }
        }
        birds.Remove(bird);
    }

    public bool HasAvailableBirdPlacements()
    {
        return birds.Count < MasterObject.BirdPlacements.Length;
    }

    public override void UpdateTransform()
    {
        // Offset is applied only here, so the sink moves the drawn mesh but not Positions or the
        // bird perches.
        MeshCombineInstance.transform = Matrix4x4.TRS(Positions + Offset, Rotation, Scale);
    }
    
    public override void Destroy()
    {
        // Set before the birds are notified, so any UnsubscribeBirdInterest call a bird makes from
        // TreeDestroyed returns early instead of changing birds during the loop.
        destroyed = true;
        if (Segment != null)
            Segment.RemoveTree(this);
        CollisionRefObject.objectRegister.Remove(unchecked((int)StemCollsionRefPtr.ToInt64()));
        NatureLib.RemoveCollision(StemCollsionRefPtr);
        
        foreach (var i in birds)
            i.TreeDestroyed();
        birds.Clear();

        base.Destroy();
    }
}
