/*
 * Spawns sub-foliage and food onto the map. Each spawn is first checked for map bounds, ground
 * depth against the water level and overlap with existing NatureLib collisions. Sub-foliage is
 * handed to its NatureController segment. Food is kept in one list whose objects are shown or
 * hidden with the view mode. CheckFoodAmount uses that list to kill dropped feedable food beyond
 * MaxFeedableFood. Start must run before any spawn because it builds the collision configs and
 * caches the NatureController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SubFoilageController : SingleBehaviour<SubFoilageController>
{
    public FoodGameObject[] FoodPrefabs;
    /// <summary>
    /// Limit applied by CheckFoodAmount to dropped feedable food.
    /// </summary>
    public int MaxFeedableFood = 15;

    /// <summary>
    /// Solid foliage registers under SubFoilage and SolidSubFoilage; the default config uses
    /// SubFoilage only.
    /// </summary>
    private NatureLib.CollisionConfig solidConfig;
    private NatureLib.CollisionConfig defualtConfig;
    private NatureController nc;
    /// <summary>
    /// Holds food from SpawnFood and SpawnFeedFood until RemoveFood; it stays null until Start,
    /// which is why Activate/DeactivateFood check for it.
    /// </summary>
    private List<FoodGameObject> foodGameObjects;
    private Transform trans;
    public AnimationCurve EateCurve;

    void Start()
    {
        solidConfig = new NatureLib.CollisionConfig();
        solidConfig.mask = CollisionMask.SubFoilage | CollisionMask.SolidSubFoilage;

        defualtConfig = new NatureLib.CollisionConfig();
        defualtConfig.mask = CollisionMask.SubFoilage;

        foodGameObjects = new List<FoodGameObject>();
        nc = NatureController.Instance;
        trans = transform;
    }

    /// <summary>
    /// Returns null when the spot is off the map, overlaps nest, stem, foliage or food collisions,
    /// or has the wrong depth; otherwise it registers and spawns the instance.
    /// </summary>
    public SubFoilageInstance SpawnSubFoilage(SubFoilageHabitat habitat, SubFoilageObject obj, Vector2 pos, float scale, bool useCollsion = true)
    {
        Vector3 orgScale = Vec3.Uniform(scale);
        float radius = obj.Radius * orgScale.x;
        // Solid foliage widens the clearance for the bounds and overlap tests by
        // ANIMAL_SPAWN_RADIUS + 0.1. The collision placed later uses only radius, e.g. Radius 1 at
        // scale 2 gives 2.
        float animalRadius = radius + (obj.Solid ? AnimalController.ANIMAL_SPAWN_RADIUS + 0.1f : 0f);

        if (!nc.IsSafePos(pos, animalRadius))
        {
            return null;
        }

        pos = nc.PosSafe2D(pos, animalRadius);

        if (NatureLib.TestCollisionMasked(pos, animalRadius, CollisionMask.Nest | CollisionMask.TreeStem | CollisionMask.SubFoilage | CollisionMask.SolidSubFoilage | CollisionMask.Food))
            return null;

        //Avoid spawn on wrong water level
        float depth = NatureLib.GetDepth(pos);
        // Land foliage needs ground at or above WaterLevel. Water foliage needs depth in
        // [WaterLevel - WaterDepth.y, WaterLevel - WaterDepth.x], e.g. level 0 and WaterDepth (1,
        // 3) allow -3 to -1.
        if (!obj.WaterFoilage)
        {
            if (depth < nc.WaterLevel)
            {
                return null;
            }
        }
        else
        {
            if (depth > nc.WaterLevel - obj.WaterDepth.x || depth < nc.WaterLevel - obj.WaterDepth.y)
            {
                return null;
            }
            else
            {
                //Move deeper so everything is shown
                depth -= 2f;
            }
        }

        // The instance gets height 0; only x and z come from pos.
        Vector3 position = new Vector3(pos.x, 0, pos.y);

        int segmentId;
        IntPtr collisonPtr;
        // With collision, PlaceCollision registers the footprint and returns its segment id;
        // without it, the pointer is IntPtr.Zero and the segment comes from the position.
        if (useCollsion)
        {
            if (obj.Solid)
            {
                segmentId = NatureLib.PlaceCollision(pos, radius, out collisonPtr, ref solidConfig);
            }
            else
            {
                segmentId = NatureLib.PlaceCollision(pos, radius, out collisonPtr, ref defualtConfig);
            }
        }
        else
        {
            collisonPtr = IntPtr.Zero;
            segmentId = nc.GetSegementID(pos);
        }

        // Random yaw only.
        Quaternion orgRot = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0f);

        var subFoilage = new SubFoilageInstance(obj, habitat, position, orgScale, radius, orgRot, collisonPtr);
        // Registered with its segment before Spawn is called.
        nc.AddSubFoilageToSegment(segmentId, subFoilage);
        subFoilage.Spawn();
        return subFoilage;
    }

    public void Remove(SubFoilageInstance inst)
    {
        inst.Destroy();
    }

    /// <summary>
    /// Lists food within radius of the clamped position; collision entries that are not
    /// FoodCollsionObject are skipped, and no hits give an empty list.
    /// </summary>
    public List<FoodGameObject> GetFoodInRadius(Vector2 position, float radius)
    {
        List<FoodGameObject> result = new List<FoodGameObject>();
        position = nc.PosSafe2D(position, radius);
        int count = NatureLib.TestAllCollisionsMasked(position, radius, CollisionMask.Food);
        if (count > 0)
        {
            NatureLib.GetCollisionRegister();
            for (int i = 0; i < count; i++)
            {
                CollisionRefObject obj = CollisionRefObject.GetByPtr(NatureLib.CollisionRegister[i]);
                FoodCollsionObject foodObj = obj as FoodCollsionObject;
                if (foodObj != null)
                {
                    result.Add(foodObj.FoodGO);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Water food has only an upper limit: depth must not exceed WaterLevel - MinWaterDepth. Land
    /// food needs depth at or above WaterLevel.
    /// </summary>
    public FoodGameObject SpawnFood(FoodGameObject food, Vector2 pos, BioSphere bs, SubFoilageHabitat originHabitat)
    {
        if (!nc.IsSafePos(pos, food.Radius))
        {
            return null;
        }

        pos = nc.PosSafe2D(pos, food.Radius);

        float depth = NatureLib.GetDepth(pos);
        if (!food.WaterFood)
        {
            if (depth < nc.WaterLevel)
            {
                return null;
            }
        }
        else if (depth > nc.WaterLevel - food.MinWaterDepth)
        {
            return null;
        }

        // Food spawns only if nothing of these kinds overlaps its radius, and returns null
        // otherwise.
        if (!NatureLib.TestCollisionMasked(pos, food.Radius, CollisionMask.Food | CollisionMask.TreeStem | CollisionMask.SubFoilage | CollisionMask.SolidSubFoilage | CollisionMask.Nest))
        {
            FoodGameObject go = ((GameObject)Instantiate(food.gameObject)).GetComponent<FoodGameObject>();
            go.transform.parent = trans;
            go.transform.position = new Vector3(pos.x, 0, pos.y);
            go.InitGrow(bs);
            // Food starts hidden in overview; ActivateFood shows it when zoom view is entered.
            if (nc.ViewMode == NatureViewMode.OverView)
            {
                go.gameObject.SetActive(false);
            }
            foodGameObjects.Add(go);
            go.OriginHabitat = originHabitat;
            return go;
        }

        return null;
    }

    /// <summary>
    /// Skips the bounds, depth and overlap checks, is not parented to this transform, and starts
    /// with InitDrag instead of InitGrow.
    /// </summary>
    public FoodGameObject SpawnFeedFood(FoodGameObject food, Vector2 pos)
    {
        FoodGameObject go = ((GameObject)Instantiate(food.gameObject)).GetComponent<FoodGameObject>();
        go.transform.position = new Vector3(pos.x, 0, pos.y);
        go.InitDrag();
        if (nc.ViewMode == NatureViewMode.OverView)
        {
            go.gameObject.SetActive(false);
        }
        foodGameObjects.Add(go);
        return go;
    }

    /// <summary>
    /// Collects food that is dropped and feedable, or is a dropped fish, and that is not dying. It
    /// kills the excess in list order, which is spawn order. For example, 18 such items with
    /// MaxFeedableFood 15 kill the first three.
    /// </summary>
    public void CheckFoodAmount()
    {
        List<FoodGameObject> feedable = new List<FoodGameObject>();

        foodGameObjects.ForEach(
            delegate (FoodGameObject fo)
            {
                // && binds tighter than ||, so this reads (IsDroped() && Feedable) || DropedFish.
                if (fo.IsDroped() && fo.Feedable || fo.DropedFish)
                {
                    if (!fo.Dying)
                    {
                        feedable.Add(fo);
                    }
                }
            }
        );

        int foodToDelete = feedable.Count - MaxFeedableFood;

        if (foodToDelete > 0)
        {
            feedable.ForEach
        (
            delegate (FoodGameObject fo)
            {
                if (foodToDelete > 0)
                {
                    fo.KillMe();
                    foodToDelete--;
                }
            }
        );
        }
    }

    public void ActivateFood()
    {
        if (foodGameObjects == null)
        {
            return;
        }

        foreach (FoodGameObject f in foodGameObjects)
        {
            f.gameObject.SetActive(true);
        }
    }

    public void DeactivateFood()
    {
        if (foodGameObjects == null)
        {
            return;
        }

        foreach (FoodGameObject f in foodGameObjects)
        {
            f.gameObject.SetActive(false);
        }
    }

    internal void RemoveFood(FoodGameObject fgo)
    {
        foodGameObjects.Remove(fgo);
    }

    /// <summary>
    /// Returns the first prefab with the category, or null when none matches.
    /// </summary>
    internal FoodGameObject GetFoodPrefab(FoodCategory cat)
    {
        foreach(FoodGameObject fgo in FoodPrefabs)
        {
            if (fgo.FoodCategory == cat)
            {
                return fgo;
            }
        }
        return null;
    }
}
