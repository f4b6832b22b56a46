using System;
using UnityEngine;

/// <summary>
/// The Food collision of one food item, so collision queries lead back to its game object.
/// </summary>
public class FoodCollsionObject : CollisionRefObject
{
	public FoodGameObject FoodGO;

	public FoodCollsionObject(FoodGameObject food, IntPtr collisionRefPtr, Vector2 position)
		: base(collisionRefPtr, food.Radius, position)
	{
		FoodGO = food;
	}
}
