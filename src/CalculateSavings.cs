using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marks bundles that give more per unit of price than the first item, and shows the extra share as
/// a percentage.
/// </summary>
public class CalculateSavings : MonoBehaviour 
{
	[SerializeField] private GameObject[] m_paplinko_ball_shop_items = null;
	[SerializeField] private GameObject[] m_paplinko_buck_shop_items = null;
	
	private List<ProductData> m_ball_products = new List<ProductData>();
	private List<ProductData> m_buck_products = new List<ProductData>();
	private static int s_one_to_one_amount = 0;

	private class ProductData
	{
		public int amount;
		public int price;
	}
	
	void Awake () 
	{

	}
	
	/// <summary>
	/// Element 0 of each array is the reference item. Its amount times its price gives the base
	/// figure that the other bundles are compared with.
	/// </summary>
	private void calculate_savings()
	{
		const string ball_string = "Balls";
		const string buck_string = "Bucks";

		//Get the "1 to 1" price ratio for Balls
		s_one_to_one_amount = get_purchase_amount(m_paplinko_ball_shop_items[0], ball_string);
		s_one_to_one_amount *= get_ball_price_by_amount(s_one_to_one_amount);

		for (int i = 0; i < m_paplinko_ball_shop_items.Length; i++)
		{
			if (i == 0)
				continue; // The first product (0) is the base currency.  No need to compare to itself.

			int amount = get_purchase_amount(m_paplinko_ball_shop_items[i], ball_string);
			if (amount == 0)
				continue; //Skip if something ain't right here

			// Example: base amount 10 at price 1 gives 10. A bundle of 60 at price 5 compares 60
			// with 50, which gives 0.2 and shows "20% FREE".
			float percent_difference = percentage_difference(amount, s_one_to_one_amount * get_ball_price_by_amount(amount));
			// Zero or negative means no gain, so the label keeps its current state rather than
			// being switched on.
			if (percent_difference <= 0.0f)
				continue; //No savings for this product

			Transform savings_object = m_paplinko_ball_shop_items[i].transform.Find("Savings");
			if (savings_object != null)
				savings_object.gameObject.SetActive(true); //Enable it (we have the savings!)

			Transform text_object = m_paplinko_ball_shop_items[i].transform.Find("Savings/SavingsText");
			set_text_mesh_text(text_object, ((int)(percent_difference * 100)).ToString() + "% FREE");
		}
		
		//Get the "1 to 1" price ratio for bucks.
		s_one_to_one_amount = get_purchase_amount(m_paplinko_buck_shop_items[0], buck_string);
		s_one_to_one_amount *= get_buck_price_by_amount(s_one_to_one_amount);
		
		for (int i = 0; i < m_paplinko_buck_shop_items.Length; i++)
		{
			if (i == 0)
				continue; // The first product (0) is the base currency.  No need to compare to itself.
			
			int amount = get_purchase_amount(m_paplinko_buck_shop_items[i], buck_string);
			if (amount == 0)
				continue; //Skip if something ain't right here
			
			float percent_difference = percentage_difference(amount, s_one_to_one_amount * get_buck_price_by_amount(amount));
			if (percent_difference <= 0.0f)
				continue; //No savings for this product
			
			Transform savings_object = m_paplinko_buck_shop_items[i].transform.Find("Savings");
			if (savings_object != null)
				savings_object.gameObject.SetActive(true); //Enable it (we have the savings!)
			
			Transform text_object = m_paplinko_buck_shop_items[i].transform.Find("Savings/SavingsText");
			set_text_mesh_text(text_object, ((int)(percent_difference * 100)).ToString() + "%\nFREE");
		}
	}
	
	private void set_text_mesh_text(Transform text_object, string text)
	{
		TextMesh tm = text_object.GetComponent<TextMesh>();
		tm.text = text;
	}
	
	/// <summary>
	/// Returns A / B - 1. A B of zero gives infinity or NaN because this is float division.
	/// </summary>
	private float percentage_difference(int valueA, int valueB)
	{
		float percent_different = (float)valueA / (float)valueB - 1.0f;
		
		return percent_different;
	}

	private int get_purchase_amount(GameObject purchase, string consumable_name)
	{
		ShopItemIAP shop_item = purchase.GetComponent<ShopItemIAP>();
		Dictionary<string, int> dictionary = shop_item.get_consumable_info();
				
		int amount = 0;
		// A missing key leaves amount at 0, which the callers treat as a skip.
		dictionary.TryGetValue(consumable_name, out amount);
		
		return amount;
	}

	private void get_product_data(string title, string price)
	{
		ProductData data = new ProductData();

		data.amount = get_amount_from_string(title);
		data.price = get_price_from_string(price);

		if (title.Contains("Balls"))
		{
			m_ball_products.Add (data);
		}
		else if (title.Contains("Bucks"))
		{
			m_buck_products.Add (data);
		}
	}

	/// <summary>
	/// Returns the first whitespace-separated token that parses as an integer; "500 Balls" gives
	/// 500.
	/// </summary>
	private int get_amount_from_string(string title)
	{
		int value = 0;
		
		string[] values = title.Split(' ');
		foreach (string str in values)
		{
			if (int.TryParse(str, out value))
				return value;
		}

		//return 0 if no value
		return 0;
	}

	private int get_price_from_string(string price)
	{
		float value = 0.0f;

		// The price is rounded up to a whole unit, so 0.99 becomes 1. Currency symbols make the
		// parse fail, which gives 0.
		if (float.TryParse(price, out value))
			return Mathf.CeilToInt(value);

		//return 0 if no value
		return 0;
	}

	/// <summary>
	/// Exact amount match; the first match wins. Returns 0 when none matches.
	/// </summary>
	private int get_ball_price_by_amount(int amount)
	{
		foreach (ProductData data in m_ball_products)
		{
			if (data.amount == amount)
				return data.price;
		}
	
		//return 0 if no value
		return 0;
	}
	
	private int get_buck_price_by_amount(int amount)
	{
		foreach (ProductData data in m_buck_products)
		{
			if (data.amount == amount)
				return data.price;
		}
		
		//return 0 if no value
		return 0;
	}
}
