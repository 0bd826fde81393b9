/*
 * Shows the score breakdown of the last finished game from the static ZenroLioGame.lastGameSummary
 * and submits that score to the leaderboard every time the screen is shown. After 5 seconds, or
 * when the Android back button is pressed, it hides itself and shows the end screen. The timer is
 * a MonoBehaviour Invoke that RemoveListeners cancels, so leaving by either path stops it.
 */
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using Dorromex.Services;
using Dorromex.Mobile;
using UnityEngine.Events;
using TMPro;

namespace ZenroLio
{
	public class GameSummaryUI : Menu
	{
		public TextMeshProUGUI jaguarTotalScoreText;
		public TextMeshProUGUI solnoNorTotalScoreText;

		public TextMeshProUGUI jaguarBaseScoreText;
		public TextMeshProUGUI solnoNorBaseScoreText;

		public TextMeshProUGUI jaguarMultiplierText;
		public TextMeshProUGUI solnoNorMultiplierText;

		public TextMeshProUGUI jaguarTotalScoreSummaryText;
		public TextMeshProUGUI solnoNorTotalScoreSummaryText;

		private AndroidBackButton androidBackBtn;

		public override void Awake()
		{
			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			base.Awake();

			EventManager.StartListening<NavMethod>("GameSummary", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "GameSummary";

        }

		/// <summary>
		/// Runs on both Show and ShowOnBack, so every showing submits the score again. The success
		/// and failure callbacks are empty, so the result of the submission is ignored.
		/// </summary>
		private void SetupUI()
		{
			jaguarTotalScoreText.text = ZenroLioGame.lastGameSummary.player1.score.ToString();
			solnoNorTotalScoreText.text = ZenroLioGame.lastGameSummary.player1.score.ToString();

			jaguarBaseScoreText.text = "+" + ZenroLioGame.lastGameSummary.player1.baseScore.ToString();
			solnoNorBaseScoreText.text = "+" + ZenroLioGame.lastGameSummary.player1.baseScore.ToString();

			jaguarMultiplierText.text = "+" + ZenroLioGame.lastGameSummary.player1.multiplierScore.ToString();
			solnoNorMultiplierText.text = "+" + ZenroLioGame.lastGameSummary.player1.multiplierScore.ToString();

			jaguarTotalScoreSummaryText.text = ZenroLioGame.lastGameSummary.player1.score.ToString();
			solnoNorTotalScoreSummaryText.text = ZenroLioGame.lastGameSummary.player1.score.ToString();

			FindObjectOfType<ZenroLioService>().SubmitLeaderboardEntry(ZenroLioGame.lastGameSummary.player1.score, () => { }, (request) => { });

			// Schedules the automatic move to the end screen 5 seconds after the screen is shown.
			Invoke(nameof(OnTimeout), 5f);

		}

		public void OnNavigation(NavMethod method)
		{
			switch (method)
			{
				case NavMethod.Show:
					PushOnFromRight(0);
					break;
				case NavMethod.Hide:
					PushOffToLeft(0);
					break;
				case NavMethod.ShowOnBack:
					PushOnFromLeft(0);
					break;
				case NavMethod.HideOnBack:
					PushOffToRight(0);
					break;
			}

			switch (method)
			{
				case NavMethod.ShowOnBack:
				case NavMethod.Show:
					AddListeners();
					SetupUI();
					break;
				case NavMethod.HideOnBack:
				case NavMethod.Hide:
					RemoveListeners();
					break;
			}
		}

		public void AddListeners()
		{
			// On this screen, the Android back button skips the timer and goes straight to the end
			// screen.
			androidBackBtn.pressed.AddListenerOnce(OnTimeout);
		}

		public void RemoveListeners()
		{
			androidBackBtn.pressed.RemoveListener(OnTimeout);
			// Any hide cancels the pending timer; SetupUI starts it again on show.
			CancelInvoke();
		}

		private void OnTimeout()
		{
			// Cancelling first means that if back was pressed, the pending 5-second call cannot
			// hide the screen and show the end screen a second time.
			CancelInvoke();

			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("EndScreen", NavMethod.Show);
		}
	}
}
