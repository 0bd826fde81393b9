/*
 * Holds one day's leaderboard: its fixed calendar date, whether that date is still ahead, and the
 * entries, user row and seconds left fetched from the service. Sync fetches at most once a minute
 * while entries are cached. GetSecondsRemaining counts the fetched remaining time down from the
 * moment the request was made.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Dorromex.Messaging;
using Dorromex.Services;
using UnityEngine.Events;
using Dorromex.ExtensionMethods;
using System.Globalization;

namespace ZenroLio
{
	public class Leaderboard
	{
		public LeaderboardDay day;
		public DateTime date;
		/// <summary>
		/// Computed once in the constructor from the local date and not refreshed afterwards.
		/// </summary>
		public bool inTheFuture;
		public int timeRemaining;
		public List<LeaderboardEntryVO> entries;
		public LeaderboardEntryVO userEntry;

		private DateTime lastSync;

		public Leaderboard (LeaderboardDay day)
		{
			this.day = day;

			// A day outside these four leaves date at default(DateTime), which makes inTheFuture
			// false.
			switch (day)
			{
				case LeaderboardDay.THURSDAY:
					date = DateTime.ParseExact ("2019-07-04", "yyyy-MM-dd", CultureInfo.InvariantCulture);

					break;
				case LeaderboardDay.FRIDAY:
					date = DateTime.ParseExact ("2019-07-05", "yyyy-MM-dd", CultureInfo.InvariantCulture);

					break;

				case LeaderboardDay.SATURDAY:
					date = DateTime.ParseExact ("2019-07-06", "yyyy-MM-dd", CultureInfo.InvariantCulture);

					break;

				case LeaderboardDay.SUNDAY:
					date = DateTime.ParseExact ("2019-07-07", "yyyy-MM-dd", CultureInfo.InvariantCulture);

					break;
			}

			inTheFuture = DateTime.Today < date;

			entries = new List<LeaderboardEntryVO> ();
			userEntry = null;
		}

		public void Sync (UnityAction onComplete, UnityAction onError)
		{
			// The cache only holds when entries is non-empty, so an empty board is fetched again
			// on every call. lastSync starts at DateTime.MinValue, so the first call goes out.
			if (entries.Count > 0 && lastSync.AddMinutes (1) > DateTime.UtcNow)
			{
				onComplete.Invoke ();
				return;
			}

			// Taken before the request is sent and kept only when it succeeds, so the countdown
			// stays counted from the reply that gave timeRemaining.
			DateTime requested = DateTime.UtcNow;

			EventManager.TriggerEvent<NavMethod> ("Processing", NavMethod.Show);

			UnityEngine.Object.FindObjectOfType<ZenroLioService> ().GetLeaderboardForDate (
				date,
				(LeaderboardResponseVO response) => {
					EventManager.TriggerEvent<NavMethod> ("Processing", NavMethod.Hide);
					lastSync = requested;
					timeRemaining = response.timeRemaining;
					entries = response.entries;
					userEntry = response.userEntry;
					onComplete.Invoke ();
				},
				(ServiceRequest request) => {
					// On failure the cached fields and lastSync keep their earlier values.
					EventManager.TriggerEvent<NavMethod> ("Processing", NavMethod.Hide);
					onError.Invoke ();
				}
			);
		}

		public int GetSecondsRemaining ()
		{
			// get the amount of time that's have ticked past since this data was sync'd
			double elapsedTime = (DateTime.UtcNow - lastSync).TotalSeconds;
			// The cast drops the fraction, e.g. timeRemaining 3600 with 90.7 s elapsed gives 3510.
			// The result goes negative once the time has run out.
			return timeRemaining - (int)elapsedTime;
		}
	}
}
