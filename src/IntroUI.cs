/*
 * Plays the intro video with a timed logo sequence, then sends the player on: to brand selection
 * when auto-login has succeeded, otherwise to the first welcome screen. Navigation events drive
 * OnNavigation, which on each show resets the skip button and starts the BeginAnimation coroutine.
 * Update reveals the skip button once auto-login reports success. A tap sets skipped, so the
 * coroutine stops at its next wait. The first hide after startup is absorbed by
 * dontHideOnAutoLogin.
 */
using DG.Tweening;
using Dorromex.Mobile;
using Dorromex.Messaging;
using UnityEngine;
using UnityEngine.UI;
using Dorromex.Services;
using UnityEngine.Video;
using System.Collections;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
	public class IntroUI : Menu
	{
		public CanvasGroup videoOverlay;
		public CanvasGroup logos;
		public RectTransform backgroundRect;
		public Button skipBtn;
		VideoPlayer videoPlayer;
		/// <summary>
		/// Starts true, so the first show snaps the screen in at full alpha without a slide. The
		/// first Hide or HideOnBack clears it and returns. Only after that do the slide transitions
		/// and listener removal run.
		/// </summary>
		private bool dontHideOnAutoLogin = true;
		bool onboardingPlayBtnEnabled;
		bool loginRegisterBtnsEnabled;

		bool skipped;

		public override void Awake ()
		{
			base.Awake ();
			EventManager.StartListening<NavMethod> ("Intro", OnNavigation);
			EventManager.StartListening<NavMethod> ("All", OnNavigation);
			videoPlayer = GetComponentInChildren<VideoPlayer> ();
			screenName = "Intro";
		}

		void Start ()
		{
			if (SafeZoneController.isIPhoneX)
			{
				backgroundRect.offsetMax = new Vector2 (backgroundRect.offsetMax.x, backgroundRect.offsetMax.y + 100);
			}
		}

		void Update ()
		{
			// Polled every frame because auto-login can finish while the intro plays. The button
			// only appears once the status is Success, and AddListeners hides it again on each
			// show.
			if (!skipBtn.gameObject.activeSelf && CheckLoginState ())
			{
				skipBtn.gameObject.SetActive (true);
			}
		}

		public void OnNavigation (NavMethod method)
		{
			if (!dontHideOnAutoLogin)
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
			}

			switch (method)
			{
				case NavMethod.ShowOnBack:
				case NavMethod.Show:

					if (dontHideOnAutoLogin)
					{
						canvasGroup.alpha = 1;
						Enable ();
					}

					AddListeners ();
					SetupUI ();
					break;
				case NavMethod.HideOnBack:
				case NavMethod.Hide:

					if (dontHideOnAutoLogin)
					{
						dontHideOnAutoLogin = false;
						return;
					}

					PushOffToLeft ();
					RemoveListeners ();
					break;
			}
		}

		public void AddListeners ()
		{
			skipBtn.onClick.AddListenerOnce (OnSkip);
			skipBtn.gameObject.SetActive (false);
			skipped = false;

			BrandSelectUI.shouldSetupSubscriptions = true;

			if (SafeZoneController.isIPhoneX)
			{
				// The Mask is off while the intro is shown on that device and is switched back on
				// in RemoveListeners.
				GetComponentInChildren<Mask> ().enabled = false;
			}
		}

		public void RemoveListeners ()
		{
			skipBtn.onClick.RemoveListener (OnSkip);
			if (SafeZoneController.isIPhoneX)
			{
				GetComponentInChildren<Mask> ().enabled = true;
			}
		}

		public void SetupUI ()
		{
			videoOverlay.alpha = 1;
			logos.alpha = 0;

			videoOverlay.gameObject.SetActive (true);
			logos.gameObject.SetActive (false);

			videoPlayer.Play ();
			bool claimPackAvailable = PlayerModel.claimPackAvailable == 1;

			StartCoroutine (BeginAnimation ());
		}

		/// <summary>
		/// Timeline from the start: the overlay fades toward 0.4 over 3 s; at 1 s the logos fade in
		/// over 2 s while the overlay heads to 0.6; at 10 s the logos fade out; at 12 s the player
		/// is routed. A skipped check follows each wait, so a skip ends the coroutine before it can
		/// navigate a second time.
		/// </summary>
		IEnumerator BeginAnimation ()
		{
			onboardingPlayBtnEnabled = false;
			loginRegisterBtnsEnabled = false;

			videoOverlay.DOFade (0.4f, 3f);

			yield return new WaitForSeconds (1f);

			if (skipped)
			{
				yield break;
			}

			logos.gameObject.SetActive (true);
			logos.DOFade (1f, 2f);
			videoOverlay.DOFade (0.6f, 2f);

			yield return new WaitForSeconds (9f);

			if (skipped)
			{
				yield break;
			}

			logos.DOFade (0f, 2f);

			yield return new WaitForSeconds (2f);

			if (skipped)
			{
				yield break;
			}

			skipBtn.gameObject.SetActive (false);

			// Checked again here because the auto-login status can change during the twelve
			// seconds of animation.
			if (CheckLoginState ())
			{
				AutoLoginSuccess ();
			}
			else
			{
				videoPlayer.Stop ();
				OnNavigation (NavMethod.Hide);
				EventManager.TriggerEvent<NavMethod> ("WelcomeOne", NavMethod.Show);
			}
		}

		void AutoLoginSuccess ()
		{
			if (CheckLoginState ())
			{
				videoPlayer.Stop ();
				OnNavigation (NavMethod.Hide);
				EventManager.TriggerEvent<NavMethod> ("BrandSelect", NavMethod.Show);
			}
		}

		/// <summary>
		/// Only Success counts as logged in; Failed, RegistrationRequired and any unlisted status
		/// all give false.
		/// </summary>
		bool CheckLoginState ()
		{
			switch (ApplicationModel.autoLoginStatus)
			{
				case AutoLoginStatus.Failed:
					return false;
				case AutoLoginStatus.Success:
					return true;
				case AutoLoginStatus.RegistrationRequired:
					return false;
			}

			return false;
		}

		void OnSkip ()
		{
			// Set before navigating so BeginAnimation, still waiting, stops instead of routing
			// again.
			skipped = true;
			AutoLoginSuccess ();
		}
	}
}
