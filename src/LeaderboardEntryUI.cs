using TMPro;
using UnityEngine;

namespace ZenroLio
{
	// Handles the details of a the Leaderboards entries
	public class LeaderboardEntryUI : MonoBehaviour
	{
		public TextMeshProUGUI rankText;
		public TextMeshProUGUI nameText;
		public TextMeshProUGUI brandText;
		public TextMeshProUGUI scoreText;
		public GameObject background;
		public GameObject foreground;

		public void Populate(LeaderboardEntryVO entry, bool over)
		{
			rankText.text = RankToString(entry.rank);
			nameText.text = entry.username;
			// A brand value of 1 shows Jaguar and every other value shows SolnoNor.
			brandText.text = entry.brand == 1 ? "Jaguar" : "SolnoNor";
			scoreText.text = ScoreToString(entry.score);
			// Even ranks get the shaded row background, so rows alternate.
			background.SetActive(entry.rank % 2 == 0);
			foreground.SetActive(over && entry.rank > 3);
		}

		public static string RankToString(int rank)
		{	
			// Adds a leading 0 to keep the rank two chars
			return (rank >= 10) ? rank.ToString() : "0" + rank.ToString();
		}

		public static string ScoreToString(int score)
		{
			string result = score.ToString();
			if (score >= 1000)
			{
				// 12045 gives 12 thousands and fraction 45, padded to "12,045"; only one separator
				// is added, so 1234567 becomes "1234,567".
				int thousands = Mathf.FloorToInt(score / 1000);
				int fraction = score - (thousands * 1000);
				result = thousands.ToString() + ",";
				if (fraction < 100) result += "0";
				if (fraction < 10) result += "0";
				result += fraction.ToString();
			}
			return result;
		}
	}
}
