/*
 * Looks for a random online opponent. On show it starts a 120-second on-screen countdown and asks
 * ZenroLioService to join a random game. It then polls that game once a second until the second
 * user has a nonzero id, and at that point moves to the random-match countdown screen. The
 * timerRunning flag is shared by the countdown, the polling and the service callbacks, and
 * clearing it stops them all. Expiry ends the joined game and shows the no-match panel with
 * play-solo and invite-again choices; back ends any joined game and returns to the multiplayer
 * main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using Dorromex.Mobile;
using Dorromex.Services;
using TMPro;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.Events;

namespace ZenroLio {
	public class MultiplayerFindingRandomUI : Menu {

		public const int MAX_COUNTDOWN_TIME = 120;

		public Button backBtn;

		private AndroidBackButton androidBackBtn;

		/// <summary>
		/// Seconds left, shown on both countdown labels.
		/// </summary>
		private int countdownTimer;
		private bool timerRunning;

		public Image jaguarRevCounterForeground;
        public Image solnoNorRevCounterForeground;

        public TextMeshProUGUI jaguarCountDownText;
        public TextMeshProUGUI solnoNorCountDownText;

        public PulseButton playSoloBtn;
        public PulseButton inviteAgainBtn;

        public GameObject searchingForPlayers;
        public GameObject sorryNoMatches;

        private ZenroLioGame game;

		public override void Awake() {
			base.Awake();
			
			game = FindObjectOfType<ZenroLioGame>();
			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
			EventManager.StartListening<NavMethod>("MultiplayerFindingRandom", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "MultiplayerFindingRandom";
		}

		public void AddListeners() {
			backBtn.onClick.AddListenerOnce(OnBackBtn);
			androidBackBtn.pressed.AddListenerOnce(OnBackBtn);
			playSoloBtn.AddCallback(OnPlaySolo);
			inviteAgainBtn.AddCallback(OnInviteAgain);

			// CountdownTick decrements before it displays, so the first label shown is 01:59, not
			// 02:00.
			countdownTimer = MAX_COUNTDOWN_TIME;
			timerRunning = true;
			CountdownTick();
		}

		public void RemoveListeners() {
			backBtn.onClick.RemoveListener(OnBackBtn);
			androidBackBtn.pressed.RemoveListener(OnBackBtn);
			playSoloBtn.RemoveCallback();
			inviteAgainBtn.RemoveCallback();

			// Stops the countdown and polling on every hide, back or not; AddListeners starts them
			// again.
			timerRunning = false;
			this.CancelInvoke();
		}

		public void OnNavigation(NavMethod method) {
			switch(method) {
				case NavMethod.Show: {
					PushOnFromRight(0f);
					break;
				}
				case NavMethod.Hide: {
					PushOffToLeft(0f);
					break;
				}
				case NavMethod.ShowOnBack: {
					PushOnFromLeft(0f);
					break;
				}
				case NavMethod.HideOnBack: {
					PushOffToRight(0f);
					break;
				}
			}

			switch(method) {
				case NavMethod.ShowOnBack:
				case NavMethod.Show: {
					AddListeners();
					StartLooking();
					break;
				}
				case NavMethod.HideOnBack:
				case NavMethod.Hide: {
					RemoveListeners();
					break;
				}
			}
		}


    	////////////////////////////////////////
		// UTILS
		////////////////////////////////////////

		private void StartLooking() {
			// Cleared so that OnBack ends nothing until a game has actually been joined.
			MultiplayerModel.game = null;

			FindObjectOfType<ZenroLioService>().JoinRandomGame(delegate(MPGameResponseVO response) {
				// The screen was left while the request was in flight: the game it joined is ended.
				if(timerRunning == false) {
					FindObjectOfType<ZenroLioService>().EndGame(response.game.id, delegate(MPGameResponseVO r) {}, delegate(ServiceRequest request) {});
					return;
				}

				MultiplayerModel.game = response.game;

				//Check opponent has joined
				CheckForOpponent();
			}, delegate(ServiceRequest request) {
				// Clearing the flag halts the countdown; the popup's button then runs OnBack.
				timerRunning = false;
				EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", delegate() {
					OnBack();
				}));
			});

			ShowSearchingText();
		}

		private void CheckForOpponent() {
			// Stops polling once the countdown has expired, an error popup has been shown or the
			// screen has been left.
			if(timerRunning == false) {
				return;
			}

			FindObjectOfType<ZenroLioService>().GetGameData(MultiplayerModel.game.id, delegate(MPGameResponseVO response) {
				// A reply that arrives after the screen was left is dropped.
				if(timerRunning == false) {
					return;
				}

				MultiplayerModel.game = response.game;

				// A finished game shows the popup and goes no further.
				if (MultiplayerModel.game.gameStatus == "game_over")
				{
					timerRunning = false;
					EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Multiplayer out of sync\n\nPlease try again", delegate() {
						OnBack();
					}));
					return;
				}

				// A second user with a nonzero id means the other seat is filled.
				if(MultiplayerModel.game.users[1].id != 0) {
					//Sucessfully paired
					//We have a player
					this.CancelInvoke();
					// The CancelInvoke above drops the pending countdown tick, and Hide runs
					// RemoveListeners, which clears timerRunning.
					OnNavigation(NavMethod.Hide);
					EventManager.TriggerEvent<NavMethod>("MultiplayerRandomCountdown", NavMethod.Show);
				} else {
					//Check for connection again in one second
					base.Invoke("CheckForOpponent", 1f);
				}
			}, delegate(ServiceRequest request) {
				timerRunning = false;
				EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", delegate() {
					OnBack();
				}));
			});
		}

		private void OnBackBtn ()
		{
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
			OnBack();
		}

		private void OnBack() {
			// Cancels any pending countdown tick or poll before leaving.
			this.CancelInvoke();

			if(MultiplayerModel.game != null) {
				FindObjectOfType<ZenroLioService>().EndGame(MultiplayerModel.game.id, delegate(MPGameResponseVO response) {}, delegate(ServiceRequest request) {});
				MultiplayerModel.game = null;
			}

			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent<NavMethod>("MultiplayerMainMenu", NavMethod.ShowOnBack);
		}

		private void AnimateRevCounter() {
			// Only the image for PlayerModel.brand is animated.
			Image revCounterForeground = PlayerModel.brand == Brand.JAGUAR ? jaguarRevCounterForeground : solnoNorRevCounterForeground;

			// The sequence loops forever, so the one from an earlier StartLooking, including Invite
			// Again, is killed first.
			revCounterForeground.DOKill();
			Sequence s = DOTween.Sequence();
			var to = new DOSetter<float>(x => revCounterForeground.fillAmount = x);
			// One loop runs 3.5 seconds (0.25 + 0.25 + 0.5 + 1 + 0.5 + 1). The fill swings up and
			// down and ends back at 0, which is where each loop starts.
			s.Append(DOTween.To(to, 0f, 0.2666f, 0.25f));
			s.Append(DOTween.To(to, 0.2666f, 0.0666f, 0.25f));
			s.Append(DOTween.To(to, 0.0666f, 0.5833f, 0.5f));
			s.Append(DOTween.To(to, 0.5833f, 0.3666f, 1f));
			s.Append(DOTween.To(to, 0.3666f, 0.8f, 0.5f));
			s.Append(DOTween.To(to, 0.8f, 0f, 1f));
			s.SetLoops(-1);
			// Setting the image as the target is what lets DOKill above find and stop this
			// sequence.
			s.SetTarget(revCounterForeground);
		}

		private void CountdownTick() {
			if(timerRunning == false) {
				return;
			}

			countdownTimer --;
			jaguarCountDownText.text = getTimeString(countdownTimer);
			solnoNorCountDownText.text = getTimeString(countdownTimer);

			// At zero the search ends instead of scheduling another tick, which ends the tick
			// chain.
			if (countdownTimer <= 0)
			{
				DoNoMatchFound();
			}
			else
			{
				base.Invoke("CountdownTick", 1f);
			}
		}

		private void ShowSearchingText() {
			sorryNoMatches.SetActive(false);
			searchingForPlayers.SetActive(true);

			AnimateRevCounter();
		}

		private void DoNoMatchFound() {
			searchingForPlayers.SetActive(false);
			sorryNoMatches.SetActive(true);

			// The joined game is ended on the server with empty callbacks, so a failure is not
			// reported.
			FindObjectOfType<ZenroLioService>().EndGame(MultiplayerModel.game.id, delegate(MPGameResponseVO response) {}, delegate(ServiceRequest request) {});

			timerRunning = false;
			MultiplayerModel.game = null;
		}

		private void OnPlaySolo() {
			this.CancelInvoke();
			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("ClassicModeHowManyCards", NavMethod.Show);
		}

		private void OnInviteAgain() {
			// Clears any pending tick or poll, so only one countdown chain and one polling chain
			// run after the restart.
			this.CancelInvoke();
			countdownTimer = MAX_COUNTDOWN_TIME;
			timerRunning = true;
			CountdownTick();

			StartLooking();
		}

		private string getTimeString(int totalSeconds)
		{
			int remainingSeconds = totalSeconds;

			// For these non-negative counts, integer division already floors. Example: 75 gives 1
			// minute and 15 seconds, shown as 01:15; 5 shows as 00:05.
			int minutes = Mathf.FloorToInt(remainingSeconds/60);
			remainingSeconds -= minutes*60;

			// Minutes are padded to two digits only below 10, so 600 seconds reads 10:00.
			string outString = (minutes<10)?"0"+minutes+":":minutes+":";
			if(remainingSeconds < 10)
			{
				outString += "0" + remainingSeconds;
			} else
			{
				outString += remainingSeconds;
			}
			return outString;
		}
	}
}
