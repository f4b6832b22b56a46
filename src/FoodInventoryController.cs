using UnityEngine;

/// <summary>
/// The player's food boxes: a stock per FoodCategory that feeding takes from and food brought back
/// returns to.
/// </summary>
public class FoodInventoryController : SingleBehaviour<FoodInventoryController>
{
	public int StartCount = 3;

	[HideInInspector]
	public FoodCategory SelectedFood;

	private int[] stock;

	void Awake()
	{
		int n = System.Enum.GetValues(typeof(FoodCategory)).Length;
		stock = new int[n];
		for (int i = 0; i < n; i++)
		{
			stock[i] = StartCount;
		}
	}

	public int Count(FoodCategory category)
	{
		return stock[(int)category];
	}

	/// <summary>
	/// Takes one item; false when the box is empty.
	/// </summary>
	public bool Remove(FoodCategory category)
	{
		if (stock[(int)category] <= 0)
		{
			return false;
		}
		stock[(int)category]--;
		return true;
	}

	/// <summary>
	/// Puts one item back, as when food is brought back into its box.
	/// </summary>
	public void Add(FoodCategory category)
	{
		stock[(int)category]++;
	}
}
