/*
 * After Activate, waits one second, then ranks the current card's values by Card.GetPerc, best
 * first, and raises categorySelected with one of the top three.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenroLio
{
	public class AIPlayer : Player
	{
		public override void Activate()
		{
			base.Activate();

			Invoke("HighlightSelectedCategory", 1);
		}
	  
		void HighlightSelectedCategory()
		{
			var card = deck.GetCurrentCard();
	    
			var sortedValues = new List<CardValue>(card.values);
	    
			sortedValues.Sort((v1, v2) =>
			{
				var v1Perc = card.GetPerc(v1);
				var v2Perc = card.GetPerc(v2);
				if (v1Perc > v2Perc) return -1;
				if (v1Perc < v2Perc) return 1;
				return 0;
			});

			// Index 0 is drawn 5 times in 10, index 1 three times and index 2 twice, so the card
			// needs at least three values.
			var weightedIndexes = new List<int>()
			{
				0,
				0,
				0,
				0,
				0,
				1,
				1,
				1,
				2,
				2
			};

			var randomIndex = weightedIndexes[Random.Range(0, weightedIndexes.Count)];
			var chosenValue = sortedValues[randomIndex];

			categorySelected.Invoke(chosenValue.category);
		}
	}
}
