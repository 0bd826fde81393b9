/*
 * Holds one playing card: CardVO carries the raw record, and Populate turns its five category
 * numbers into CardValue entries, each with a range and a direction for which value wins. Compare
 * settles a round on one category. GetPerc scales a value into a 0 to 1 score where higher is
 * better, and the AI uses that score to rank categories. SelectCategory stores the chosen
 * category's list index in selectedCategory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
	[Serializable]
	public class CardVO
	{
		public int id;

		public string carType;

		public bool atSyleza;

		public string model;

		public string engineDesc;

		public float category1; // 0
		public int category2; // 1
		public int category3; // 2
		public int category4; // 3
		public int category5; // 4

		public string video;

		public string image;

		public string brand;

		public string bio;

		public string cta;

		public int points;

		public bool brochure;

		public bool testdrive;

		public string qrCode;

		public bool locked;
	}

	[Serializable]
	public struct CardValue
	{
		public float value;
		public float maxValue;
		public float minValue;
		public CardStat category;
		public bool highestValueWins;

		public CardValue(float value, float min, float max, CardStat category, bool highestValueWins)
		{
			this.value = value;
			this.category = category;
			this.highestValueWins = highestValueWins;
			minValue = min;
			maxValue = max;
		}
	}

	[Serializable]
	public class Card : ScriptableObject
	{
		public CardVO vo;

		public List<CardValue> values = new List<CardValue>();

		/// <summary>
		/// Holds -1 until SelectCategory runs, and also when the category is not in values.
		/// </summary>
		public int selectedCategory = -1;

		/// <summary>
		/// Maps each CardStat to the list position Populate gives it, and any other value yields
		/// -1.
		/// </summary>
		public static int GetCardStatIndex(CardStat stat)
		{
			switch (stat)
			{
			case CardStat.Category1:
			return 0;
		  
			case CardStat.Category2:
			return 1;
		  
			case CardStat.Category3:
			return 2;
		  
			case CardStat.Category4:
			return 3;
		  
			case CardStat.Category5:
			return 4;
		}
		  
		return -1;
	  }

		public void Populate(CardVO vo)
		{
			this.vo = vo;

			// The order of these calls fixes list positions 0 to 4. Category1 is the only one
			// where the lower value wins, and its range is 0 to 8.5.
			AddValue(new CardValue(vo.category1, 0, 8.5f, CardStat.Category1, false));
			AddValue(new CardValue(vo.category2, 0, 300, CardStat.Category2, true));
			AddValue(new CardValue(vo.category3, 0, 575, CardStat.Category3, true));
			AddValue(new CardValue(vo.category4, 0, 100, CardStat.Category4, true));
			AddValue(new CardValue(vo.category5, 0, 100, CardStat.Category5, true));
		}

		public void AddValue(CardValue value)
		{
			values.Add(value);
		}

		public void SelectCategory(CardStat cardCategory)
		{
			selectedCategory = values.FindIndex(x => x.category.Equals(cardCategory));
		}

		public CardValue GetValueByType(CardStat category)
		{
			// Find returns a default CardValue with value 0 when nothing matches, and Compare
			// treats that as missing.
			return values.Find(x => x.category.Equals(category));
		}
	  
		public CardStat GetCategoryByIndex(int index)
		{
			return values[index].category;
		}

		/// <summary>
		/// Returns the winning card for stat, or null on a tie. A zero counts as no data and loses,
		/// so if this card's value is 0 the other card wins even when its value is also 0.
		/// </summary>
		public Card Compare(Card card, CardStat stat)
		{
			SelectCategory(stat);

			// selectedCategory comes from the line above, so a stat absent from values gives index
			// -1 here.
			var selectedStat = values[selectedCategory].category;

			var item = GetValueByType(selectedStat);
			var compareItem = card.GetValueByType(selectedStat);

			this.Log("COMPARE:" + item + ", " + compareItem);

			if (item.value == 0)
			{
				return card;

			}

			if (compareItem.value == 0)
			{
				return this;
			}

			// The direction comes from this card's entry, so for category1 a value of 5.2 beats
			// 6.0.
			if (item.value > compareItem.value)
			{
				if (item.highestValueWins)
				{
					return this;
				}

				return card;

			}

			if (item.value < compareItem.value)
			{
				if (item.highestValueWins)
				{
					return card;
				}
				else
				{
					return this;
				}

			}

			return null;
		}

		/// <summary>
		/// Normalises the value against its range and flips it when the lower value wins. For
		/// example, category2 at 150 of 0 to 300 gives 0.5, and category1 at 2.0 of 0 to 8.5 gives
		/// 1 - 0.235 = 0.765.
		/// </summary>
		public float GetPerc(CardValue cv)
		{
			if(cv.highestValueWins)
			{
				return (cv.value - cv.minValue) / (cv.maxValue - cv.minValue);
			}
			
			return 1-(cv.value - cv.minValue) / (cv.maxValue - cv.minValue);
		}
	}
}
