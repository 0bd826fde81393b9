using TMPro;
using UnityEngine;

namespace ZenroLio
{
	// Used by the GameSummaryUI - holds text for displaying details about a specific stat compared with the opponent
	public class CardPointEntry : MonoBehaviour
	{
		/// <summary>
		/// Fields are set in the inspector and filled in by the summary screen.
		/// </summary>
		public TextMeshProUGUI nameplateText;
		public TextMeshProUGUI modelText;
		public TextMeshProUGUI scoreText;
	}
}
