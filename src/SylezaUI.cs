/*
 * Runs the Syleza challenge hub. On show it opens the bars with a dual-brand header and a back
 * callback, scrolls to the top, reveals the play button and wires the buttons. On hide it undoes
 * all of this. Play sets static game rules before sending the user either to the tutorial or into
 * a LeaderboardMode game behind the processing screen. The redeem-pack button is disabled while
 * the user's QR codes contain the unlock-pack code.
 */
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using Dorromex.Mobile;

using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace ZenroLio
{
	public class SylezaUI : Menu
	{
		public Button playBtn;
		public Button leaderboardBtn;
		public Button qrScannerBtn;
		public Button redeemPackBtn;
		public ScrollRect scrollRect;
		public Button termsBtn;

		private ZenroLioGame game;
		private AndroidBackButton androidBackBtn;
		/// <summary>
		/// This field is not read anywhere in this class.
		/// </summary>
		private Vector3 scrollContentPos;

		public override void Awake()
		{
			base.Awake();

			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			game = FindObjectOfType<ZenroLioGame>();

			EventManager.StartListening<NavMethod>("Syleza", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "Syleza";
		}

		private void SetupUI()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>()
			{
				{ "isDualBrand", true },
				{ "headerText", "SYLEZA CHALLENGE" },
			};

			// OnBack is passed as the bars' back callback, so the bar's back control and the
			// Android back button follow the same path.
			BarsUI.instance.Show("Syleza", parameters, OnBack, null);

			// This sets the world-space y of the scroll content, not its anchored position.
			scrollRect.content.position = new Vector3(scrollRect.content.position.x, 0, scrollRect.content.position.z);

			playBtn.gameObject.SetActive(true);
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
			androidBackBtn.pressed.AddListenerOnce(OnBack);
			playBtn.onClick.AddListenerOnce(OnPlay);
			leaderboardBtn.onClick.AddListenerOnce(OnLeaderboard);
			qrScannerBtn.onClick.AddListenerOnce(OnQR);
			redeemPackBtn.onClick.AddListenerOnce(OnRedeemPack);
			termsBtn.onClick.AddListenerOnce(OnTerms);

			// The check runs on every show, so the button's state follows the current user QR
			// codes.
			if(HasUnlockedPack())
            {
				redeemPackBtn.interactable = false;
            }
            else
            {
				redeemPackBtn.interactable = true;
				redeemPackBtn.onClick.AddListenerOnce(OnRedeemPack);

			}
		}

		public void RemoveListeners()
		{
			BarsUI.instance.Hide();

			androidBackBtn.pressed.RemoveListener(OnBack);
			playBtn.onClick.RemoveListener(OnPlay);
			leaderboardBtn.onClick.RemoveListener(OnLeaderboard);
			qrScannerBtn.onClick.RemoveListener(OnQR);
			redeemPackBtn.onClick.RemoveListener(OnRedeemPack);
			termsBtn.onClick.RemoveListener(OnTerms);

			playBtn.gameObject.SetActive(false);
		}

		private void OnPlay()
		{
			AudioManager.instance.PlaySfx("F_TYPE_FIRE_UP_PULL_AWAY_V2");

			// These static rules are set before the tutorial branch, so they are already in place
			// even when the tutorial opens first.
			GameState.startingHandSize = 5;
			GameState.burnRule = false;

			if (PlayerModel.userDetails.tutorialComplete == 0)
            {
				OnNavigation(NavMethod.Hide);
				TutorialUI.fromScreen = "syleza";
				EventManager.TriggerEvent<NavMethod>("Tutorial", NavMethod.Show);
				return;
			}

			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);

			game.PlayGame<LeaderboardMode>();
		}

		private void OnLeaderboard()
		{
			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("Leaderboard", NavMethod.Show);
		}

		private void OnMap()
		{
			MapUI.initalQRCodeIndex = -1;

			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("Map", NavMethod.Show);
		}

		private void OnQR()
		{
			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("QR", NavMethod.Show);
		}

		private void OnRedeemPack()
		{
			OnNavigation(NavMethod.Hide);
			// The screen hides first. A claimedPack of 1 opens the "received" screen, and any
			// other value opens the intro screen.
			if (PlayerModel.userDetails.claimedPack == 1)
            {
				EventManager.TriggerEvent<NavMethod>("ClaimYourPackReceivedSyleza", NavMethod.Show);
			}
            else
            {
				EventManager.TriggerEvent<NavMethod>("ClaimYourPackIntroSyleza", NavMethod.Show);
			}	
		}

		private void OnBack()
		{
			// Play sfx
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			// Going back returns to Home with ShowOnBack, which also re-runs the
			// Syleza/single-player visibility choice there.
			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent<NavMethod>("Home", NavMethod.ShowOnBack);
		}

		private void OnTerms()
        {
			Application.OpenURL("https://www.carmaker.example/terms-and-conditions/zenrolio.html");
        }

		/// <summary>
		/// Scans userQRCodes for an exact, case-sensitive code match. An empty collection returns
		/// false.
		/// </summary>
		private bool HasUnlockedPack()
		{
			foreach (var card in PlayerModel.userQRCodes)
			{
				if (card.code == "TTJLR_Unlock_Pack")
				{
					return true;
				}
			}
			return false;
		}
	}
}
