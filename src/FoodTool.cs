/*
 * Lets the player drag food out of the inventory. SelectFood stores the category and looks up its
 * prefab. BeginDrag takes one unit from stock and spawns a feed-food object, which Continue then
 * steers. ReleaseFood drops the food and records its category and remaining count, so
 * HasReleasedFood can compare against later counts. End and Unselected hand the dragged food a
 * null touch and drop it. HasFinished is false from Begin or BeginDrag until the next release or
 * end.
 */
using UnityEngine;
using System.Collections.Generic;

public class FoodTool : NatureTool
{
    public bool HasFinished = true;

    [HideInInspector]
    public FoodGameObject dragFood; //the food from one click
    bool startAsDrag;
    STTouch touch;
    FoodGameObject activeFeedFoodPrefab;

    FoodInventoryController foodController;
    SubFoilageController subfoilageController;

    void Init()
    {
        HasFinished = true;

        foodController = FoodInventoryController.Instance;
        subfoilageController = SubFoilageController.Instance;
    }

    public override void Selected(bool selectedByUser = true)
    {
        Init();

        HasFinished = true;
    }

    public override void Unselected()
    {
        activeFeedFoodPrefab = null;

        End();
        HasFinished = true;
    }
    
    public void SelectFood(FoodCategory food)
    {
        if(foodController != null)
            foodController.SelectedFood = food;

        // Reads the singleton directly instead of the field cached in Init.
        activeFeedFoodPrefab = SubFoilageController.Instance.GetFoodPrefab(food);
        if (activeFeedFoodPrefab == null)
            Debug.LogWarning("Missing FeedFood for category: " + food);
    }

    public override void BeginDrag(STTouch touch)
    {
        dragFood = CreateFeedFood(touch.Position, true);
        HasFinished = false;
    }

    public override void Continue(STTouch touch)
    {
        if (dragFood != null)
        {
            dragFood.Continue(touch);
        }
    }

    public override void Begin(STTouch touch)
    {
        HasFinished = false;
    }

    public override void OnLeftOverRelease(STTouch touch)
    {
    }

    public Vector2 FoodTouchPosition()
    {
        if (dragFood != null)
        {
            return dragFood.TouchPos;
        }
        return Vector2.zero;
    }

    FoodGameObject CreateFeedFood(Vector2 position, bool draging)
    {
        // Resetting to -1 puts HasReleasedFood back to its state before any release while a new
        // drag runs.
        releaseFoodCount = -1;
        if (activeFeedFoodPrefab != null)
        {
            // Stock is taken before spawning; if Remove fails nothing is spawned and null is
            // returned, so Continue and End do nothing with dragFood.
            if (foodController.Remove(activeFeedFoodPrefab.FoodCategory))
            {
                return subfoilageController.SpawnFeedFood(activeFeedFoodPrefab, position);
            }
        }
        return null;
    }

    public void ReleaseFood()
    {
        dragFood.Release();

        releasedFoodCategory = dragFood.FoodCategory;
        // Example: with 5 in stock, BeginDrag removes one and this records 4; HasReleasedFood
        // stays true until the stock moves, e.g. to 3 on the next drag.
        releaseFoodCount = foodController.Count(releasedFoodCategory);

        dragFood = null;
        HasFinished = true;
        activeFeedFoodPrefab = null;

        toolController.ReleaseTouch();
    }

    /// <summary>
    /// This is true while the stock of the released category has not changed since the release, and
    /// false before the first release.
    /// </summary>
    public bool HasReleasedFood { get { return releaseFoodCount == foodController.Count(releasedFoodCategory); } }
    int releaseFoodCount = -1;
    FoodCategory releasedFoodCategory;

    public override void End()
    {
        HasFinished = true;
        if (dragFood != null)
        {
            // A drag that ends without ReleaseFood hands the food a null touch before the
            // reference is dropped.
            dragFood.Continue(null);
            dragFood = null;
        }
    }
}
