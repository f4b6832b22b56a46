using UnityEngine;

/// <summary>
/// The player's food boxes: a stock per FoodCategory that feeding takes from and that refills by
/// one every RefillTime seconds up to MaxCount.
/// </summary>
public class FoodInventoryController : SingleBehaviour<FoodInventoryController>
{
	public int StartCount = 3;
	public int MaxCount = 5;
	public float RefillTime = 30f;

	[HideInInspector]
	public FoodCategory SelectedFood;

	private int[] stock;
	private float[] refillTimers;

	void Awake()
	{
		int n = System.Enum.GetValues(typeof(FoodCategory)).Length;
		stock = new int[n];
		refillTimers = new float[n];
		for (int i = 0; i < n; i++)
		{
			stock[i] = StartCount;
		}
	}

	void Update()
	{
		for (int i = 0; i < stock.Length; i++)
		{
			if (stock[i] >= MaxCount)
			{
				refillTimers[i] = 0;
				continue;
			}
			refillTimers[i] += Time.deltaTime;
			if (refillTimers[i] >= RefillTime)
			{
				refillTimers[i] = 0;
				stock[i]++;
			}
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
}
