/*
 * Drives the four-tab leaderboard screen. Start builds one Leaderboard per day. Each show hides
 * tabs whose date is still ahead and opens the latest visible day. OnDay highlights the tab and
 * shows a closed panel when the board is not yet open; otherwise it syncs that day and hands it to
 * PopuplateLeaderboard, which rebuilds the rows and starts a one-second Invoke loop counting down
 * leaderboardTimer. CancelInvoke runs whenever the tab changes, the data is replaced or the screen
 * is hidden, so each new countdown replaces the previous one.
 */
using DG.Tweening;
using Dorromex.ExtensionMethods;
using Dorromex.Messaging;
using Dorromex.Mobile;
using Dorromex.Services;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
	public class LeaderboardUI : Menu
	{
		public Button thursdayBtn;
		public Button fridayBtn;
		public Button saturdayBtn;
		public Button sundayBtn;
		public TextMeshProUGUI thursdayText;
		public TextMeshProUGUI fridayText;
		public TextMeshProUGUI saturdayText;
		public TextMeshProUGUI sundayText;
		public TextMeshProUGUI thursdaySelectedText;
		public TextMeshProUGUI fridaySelectedText;
		public TextMeshProUGUI saturdaySelectedText;
		public TextMeshProUGUI sundaySelectedText;
		public GameObject underline;
		public TextMeshProUGUI countdownText;
		public TextMeshProUGUI overTitleText;
		public GameObject liveHeader;
		public GameObject overHeader;
		public LeaderboardEntryUI leaderboardEntryPrefab;
		public TextMeshProUGUI currentRankText;
		public TextMeshProUGUI usernameText;
		public TextMeshProUGUI currentScoreText;
		public TextMeshProUGUI currentBrandText;
		public GameObject leaderboardEntriesContainer;
		public GameObject tableHeaders;
		public GameObject closedContainer;
		public TextMeshProUGUI activeText;
		public GameObject fridayInactiveBtnLabel;
		public GameObject saturdayInactiveBtnLabel;
		public GameObject sundayInactiveBtnLabel;

		/// <summary>
		/// Rows built for the shown day, kept so the next population can destroy them before
		/// creating new ones.
		/// </summary>
		List<LeaderboardEntryUI> leaderboardEntryUIs = new List<LeaderboardEntryUI>();
		Dictionary<LeaderboardDay, Leaderboard> leaderboards;

		AndroidBackButton androidBackBtn;
		/// <summary>
		/// Reset to true on each show. While true, opening a tab before 08:00 local time shows the
		/// closed panel instead of syncing. It only turns false once a tab gets past that check.
		/// </summary>
		bool firstView = true;
		/// <summary>
		/// Set by OnDay before syncing. The sync callback compares against it to drop replies for a
		/// tab the user has since left, and ShowLeaderboardOver uses its name for the title.
		/// </summary>
		LeaderboardDay currentDay;
		/// <summary>
		/// Seconds left on the shown board, decremented once per tick.
		/// </summary>
		int leaderboardTimer;

		public override void Awake ()
		{
			base.Awake ();

			androidBackBtn = gameObject.AddComponent<AndroidBackButton> ();
			EventManager.StartListening<NavMethod> ("Leaderboard", OnNavigation);
			EventManager.StartListening<NavMethod> ("All", OnNavigation);
			screenName = "Leaderboard";
		}

		public void Start ()
		{
			// Built here rather than in Awake, so every handler that indexes this dictionary
			// relies on Start having run before the first show.
			leaderboards = new Dictionary<LeaderboardDay, Leaderboard>
			{
				{ LeaderboardDay.THURSDAY, new Leaderboard(LeaderboardDay.THURSDAY) },
				{ LeaderboardDay.FRIDAY, new Leaderboard(LeaderboardDay.FRIDAY) },
				{ LeaderboardDay.SATURDAY, new Leaderboard(LeaderboardDay.SATURDAY) },
				{ LeaderboardDay.SUNDAY, new Leaderboard(LeaderboardDay.SUNDAY) }
			};
		}

		public void OnNavigation (NavMethod method)
		{
			switch (method)
			{
				case NavMethod.Show:
					PushOnFromRight ();
					break;
				case NavMethod.Hide:
					PushOffToLeft ();
					break;
				case NavMethod.ShowOnBack:
					PushOnFromLeft ();
					break;
				case NavMethod.HideOnBack:
					PushOffToRight ();
					break;
			}

			switch (method)
			{
				case NavMethod.ShowOnBack:
				case NavMethod.Show:
					AddListeners ();
					break;
				case NavMethod.HideOnBack:
				case NavMethod.Hide:
					RemoveListeners ();
					break;
			}
		}

		public void AddListeners ()
		{
			androidBackBtn.pressed.AddListenerOnce (OnBack);

			liveHeader.SetActive (false);
			overHeader.SetActive (false);
			// These use plain AddListener, so each show must be paired with RemoveListeners or a
			// tap would fire its handler more than once.
			thursdayBtn.onClick.AddListener (OnThursday);
			fridayBtn.onClick.AddListener (OnFriday);
			saturdayBtn.onClick.AddListener (OnSaturday);
			sundayBtn.onClick.AddListener (OnSunday);

			Dictionary<string, object> properties = new Dictionary<string, object>
			{
				{ "isDualBrand", true },
				{ "headerText", "LEADERBOARD" },
				{ "hideBottom", true }
			};

			BarsUI.instance.Show ("Leaderboard", properties, OnBack);

			// Thursday's tab is always shown. The other tabs appear only once their date is today
			// or past, and a hidden tab is replaced by its inactive label.
			fridayBtn.gameObject.SetActive (!leaderboards[LeaderboardDay.FRIDAY].inTheFuture);
			saturdayBtn.gameObject.SetActive (!leaderboards[LeaderboardDay.SATURDAY].inTheFuture);
			sundayBtn.gameObject.SetActive (!leaderboards[LeaderboardDay.SUNDAY].inTheFuture);

			fridayInactiveBtnLabel.SetActive (!fridayBtn.gameObject.activeSelf);
			saturdayInactiveBtnLabel.SetActive (!saturdayBtn.gameObject.activeSelf);
			sundayInactiveBtnLabel.SetActive (!sundayBtn.gameObject.activeSelf);

			DeselectAllDays ();

			firstView = true;

			// Opens the latest visible day: on Saturday's date Sunday is hidden, so Saturday is
			// chosen. Thursday is the fallback when no later tab is visible.
			if (sundayBtn.gameObject.activeSelf)
			{
				OnSunday ();
				return;
			}

			if (saturdayBtn.gameObject.activeSelf)
			{
				OnSaturday ();
				return;
			}

			if (fridayBtn.gameObject.activeSelf)
			{
				OnFriday ();
				return;
			}

			OnThursday ();
		}

		public void RemoveListeners ()
		{
			BarsUI.instance.Hide ();
			androidBackBtn.pressed.RemoveListener (OnBack);
			thursdayBtn.onClick.RemoveListener (OnThursday);
			fridayBtn.onClick.RemoveListener (OnFriday);
			saturdayBtn.onClick.RemoveListener (OnSaturday);
			sundayBtn.onClick.RemoveListener (OnSunday);

			// Stops the countdown so LeaderboardTimerTick does not keep running while the screen
			// is off.
			CancelInvoke ();
		}

		void OnBack ()
		{
			AudioManager.instance.PlaySfx ("zapsplat_warfare_knife_swish_air_slash_movement_004");
			OnNavigation (NavMethod.HideOnBack);
			EventManager.TriggerEvent<NavMethod> ("Syleza", NavMethod.ShowOnBack);
		}

		void OnThursday ()
		{
			OnDay (leaderboards[LeaderboardDay.THURSDAY]);
		}

		void OnFriday ()
		{
			OnDay (leaderboards[LeaderboardDay.FRIDAY]);
		}

		void OnSaturday ()
		{
			OnDay (leaderboards[LeaderboardDay.SATURDAY]);
		}

		void OnSunday ()
		{
			OnDay (leaderboards[LeaderboardDay.SUNDAY]);
		}

		void OnDay (Leaderboard leaderboard)
		{
			// Hidden first so a board that opens normally does not keep the panel from an earlier
			// closed tab.
			closedContainer.SetActive (false);

			// A future Thursday shows only the closed panel and leaves the tab highlight,
			// currentDay and table unchanged. The later days do not reach this point while in the
			// future because their buttons are hidden.
			if (leaderboard.day == LeaderboardDay.THURSDAY && leaderboard.inTheFuture)
			{
				ShowClosed (leaderboard.day);
				return;
			}

			currentDay = leaderboard.day;

			DeselectAllDays ();

			switch (leaderboard.day)
			{
				case LeaderboardDay.THURSDAY:

					thursdayText.gameObject.SetActive (false);
					thursdaySelectedText.gameObject.SetActive (true);

					MoveUnderline (thursdayBtn);

					break;
				case LeaderboardDay.FRIDAY:

					fridayText.gameObject.SetActive (false);
					fridaySelectedText.gameObject.SetActive (true);

					MoveUnderline (fridayBtn);

					break;

				case LeaderboardDay.SATURDAY:

					saturdayText.gameObject.SetActive (false);
					saturdaySelectedText.gameObject.SetActive (true);

					MoveUnderline (saturdayBtn);

					break;

				case LeaderboardDay.SUNDAY:

					sundayText.gameObject.SetActive (false);
					sundaySelectedText.gameObject.SetActive (true);

					MoveUnderline (sundayBtn);

					break;
			}

			// Stops the previous day's countdown before the new day loads.
			CancelInvoke ();

			TimeSpan opensAfter = new TimeSpan (08, 00, 00);
			TimeSpan timeNow = DateTime.Now.TimeOfDay;

			// Uses the device's local clock. At 07:30 the first tab opened shows the closed panel,
			// and because firstView stays true, every later tap shows it too until 08:00 has
			// passed.
			if (firstView && timeNow < opensAfter)
			{
				ShowClosed (leaderboard.day);
				return;
			}

			firstView = false;
			tableHeaders.SetActive (true);

			// Errors show a notice popup whose callback leaves this screen for Home.
			leaderboard.Sync (
				() =>
				{
					// A cached Sync calls back at once, and a network reply can arrive after
					// another tab was chosen: that reply is dropped, so the chosen tab keeps its
					// own day. Cancelling stops two tick loops from running.
					if (leaderboard.day != currentDay)
					{
						return;
					}

					CancelInvoke ();
					PopuplateLeaderboard (leaderboard);
				},
				() =>
				{
					EventManager.TriggerEvent ("PlaceholderPopup", new PlaceholderPopupEvent ("NOTICE", "Unable to sync leaderboards\n\nPlease check your internet connection", () =>
					{
						OnNavigation (NavMethod.HideOnBack);
						EventManager.TriggerEvent<NavMethod> ("Home", NavMethod.ShowOnBack);
					}));
				}
			);
		}

		void ShowClosed (LeaderboardDay leaderboardDay)
		{
			// Any other day leaves the previous activeText in place.
			switch (leaderboardDay)
			{
				case LeaderboardDay.THURSDAY:

					activeText.text = "Thursday 4th July\n08:00 - 18:00";
					break;

				case LeaderboardDay.FRIDAY:

					activeText.text = "Friday 5th July\n08:00 - 18:00";
					break;

				case LeaderboardDay.SATURDAY:

					activeText.text = "Saturday 6th July\n08:00 - 18:00";
					break;

				case LeaderboardDay.SUNDAY:

					activeText.text = "Sunday 7th July\n08:00 - 18:00";
					break;
			}

			closedContainer.SetActive (true);
		}

		void MoveUnderline (Button toButton)
		{
			// Tweens only the x coordinate to the button's local x over 0.5 s, so the underline
			// slides sideways between tabs.
			underline.transform.DOLocalMoveX (toButton.transform.localPosition.x, 0.5f).SetEase (Ease.InOutCubic);
		}

		void DeselectAllDays ()
		{
			thursdayText.gameObject.SetActive (true);
			fridayText.gameObject.SetActive (true);
			saturdayText.gameObject.SetActive (true);
			sundayText.gameObject.SetActive (true);

			thursdaySelectedText.gameObject.SetActive (false);
			fridaySelectedText.gameObject.SetActive (false);
			saturdaySelectedText.gameObject.SetActive (false);
			sundaySelectedText.gameObject.SetActive (false);
		}

		void PopuplateLeaderboard (Leaderboard leaderboard)
		{
			// Read after Sync, so it already subtracts the time since the request went out; zero
			// or less marks the board as over.
			leaderboardTimer = leaderboard.GetSecondsRemaining ();

			bool leaderboardOver = leaderboardTimer <= 0;

			foreach (LeaderboardEntryUI entryUI in leaderboardEntryUIs)
			{
				Destroy (entryUI.gameObject);
			}

			leaderboardEntryUIs.Clear ();

			foreach (LeaderboardEntryVO entry in leaderboard.entries)
			{
				LeaderboardEntryUI entryUI = Instantiate<LeaderboardEntryUI> (leaderboardEntryPrefab, Vector3.zero, Quaternion.identity);
				// Parented with world position kept, then local position and scale are reset so
				// each row starts at the container origin at unit scale.
				entryUI.transform.SetParent (leaderboardEntriesContainer.transform, true);
				entryUI.transform.localPosition = Vector3.zero;
				entryUI.transform.localScale = Vector3.one;
				entryUI.Populate (entry, leaderboardOver);
				leaderboardEntryUIs.Add (entryUI);
			}

			// A rank of 0 means the user has no place on this board, so rank and score show a dash
			// and brand stays blank. Ranks 1 to 9 get a leading zero, e.g. 7 becomes 07, while 10
			// and up show as they are.
			currentRankText.text = leaderboard.userEntry.rank == 0 ? "-" : leaderboard.userEntry.rank.ToString ();

			if (leaderboard.userEntry.rank < 10 && leaderboard.userEntry.rank > 0)
			{
				currentRankText.text = "0" + currentRankText.text;
			}

			usernameText.text = PlayerModel.userDetails.username;
			currentBrandText.text = "";

			if (leaderboard.userEntry.rank > 0)
			{
				// As the table's rows: a brand value of 1 shows Jaguar and every other value shows SolnoNor.
				currentBrandText.text = leaderboard.userEntry.brand == 1 ? "Jaguar" : "SolnoNor";
			}

			// n0 adds group separators with no decimals in the current culture, e.g. 12345 shows
			// as 12,345 under en-US.
			currentScoreText.text = leaderboard.userEntry.rank == 0 ? "-" : leaderboard.userEntry.score.ToString ("n0");

			CancelInvoke ();

			// The countdown text is filled at once, and the first tick follows one second later.
			if (!leaderboardOver)
			{
				UpdateCountdown ();
				Invoke ("LeaderboardTimerTick", 1);
				return;
			}

			ShowLeaderboardOver ();
		}

		/// <summary>
		/// Each call counts down by one and schedules the next. At zero the text reads 00:00:00,
		/// then the header switches to the over state and no further tick is scheduled.
		/// </summary>
		void LeaderboardTimerTick ()
		{
			leaderboardTimer--;
			UpdateCountdown ();

			if (leaderboardTimer <= 0)
			{
				ShowLeaderboardOver ();
				return;
			}

			Invoke ("LeaderboardTimerTick", 1);
		}

		void ShowLeaderboardOver ()
		{
			liveHeader.SetActive (false);
			overHeader.SetActive (true);

			// Uses the enum name, e.g. SUNDAY gives SUNDAY'S TOP TENS WERE...
			overTitleText.text = currentDay.ToString ().ToUpper () + "'S TOP TENS WERE...";
		}

		void UpdateCountdown ()
		{
			liveHeader.SetActive (true);
			overHeader.SetActive (false);

			int leaderboardTime = leaderboardTimer;

			// Integer division already floors for non-negative input. For 3725 s that gives 1 h,
			// then 125 s gives 2 min, leaving 5 s and the text 01:02:05. Hours of 100 or more
			// print all their digits.
			int hours = Mathf.FloorToInt (leaderboardTime / 3600);
			leaderboardTime -= (hours * 3600);

			int minutes = Mathf.FloorToInt (leaderboardTime / 60);
			leaderboardTime -= (minutes * 60);

			string timeText = hours < 10 ? "0" + hours.ToString () + ":" : hours.ToString () + ":";
			timeText += minutes < 10 ? "0" + minutes.ToString () + ":" : minutes.ToString () + ":";
			timeText += leaderboardTime < 10 ? "0" + leaderboardTime.ToString () : leaderboardTime.ToString ();

			countdownText.text = timeText;
		}
	}
}
