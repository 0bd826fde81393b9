/*
 * Walks the player through three tutorial panels and a score panel, then moves on to the screen
 * chosen by fromScreen. Each show rewires the buttons, resets the stage to 0 and advances it to 1.
 * Each Next hides every panel and shows the one for the new stage. Play, Back and every Exit
 * button finish the same way: if tutorialComplete is not yet above 0, the flag is saved through
 * ZenroLioService first, and the player moves on only after a successful save.
 */
using UnityEngine;
using Dorromex;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenroLio {
	public class TutorialUI : Menu {
		/// <summary>
		/// Set by the caller before showing this screen. "syleza", "classic" and "multiplayer"
		/// pick a destination in ContinueToScreen; any other value returns to BrandSelect.
		/// </summary>
		public static string fromScreen = "";

		public GameObject stage1;
		public GameObject stage2;
		public GameObject stage3;
		public GameObject scoreStage;

		public Button backBtn;
		public Button stage1NextBtn;
		public Button stage2NextBtn;
		public Button stage3NextBtn;
		public Button stage3PlayBtn;
		public Button scoreStageNextBtn;
		public Button stage1ExitBtn;
		public Button stage2ExitBtn;
		public Button stage3ExitBtn;
		public Button scoreStageExitBtn;
		public Button scoreLinkBtn;

		/// <summary>
		/// This is the current panel, from 1 to 4 while the screen is shown. AddListeners sets it
		/// to 0 so that its own OnNext call lands on 1.
		/// </summary>
		private int tutorialStage;

		private AndroidBackButton androidBackBtn;

		public override void Awake() {
			base.Awake();

			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			EventManager.StartListening<NavMethod>("Tutorial", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "Tutorial";
		}

		void Start() {
		}

		/// <summary>
		/// Show and ShowOnBack both call AddListeners, which resets the stage, so returning to this
		/// screen always restarts at the first panel.
		/// </summary>
		public void OnNavigation(NavMethod method) {
			switch(method) {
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

			switch(method) {
				case NavMethod.Show:
				case NavMethod.ShowOnBack:
					AddListeners();
					break;
				case NavMethod.Hide:
				case NavMethod.HideOnBack:
					RemoveListeners();
					break;
			}
		}

		public void AddListeners() {
			backBtn.onClick.AddListenerOnce(OnBack);
			androidBackBtn.pressed.AddListenerOnce(OnBack);

			stage1ExitBtn.onClick.AddListenerOnce(OnBack);
			stage2ExitBtn.onClick.AddListenerOnce(OnBack);
			stage3ExitBtn.onClick.AddListenerOnce(OnBack);
			scoreStageExitBtn.onClick.AddListenerOnce(OnBack);

			stage1NextBtn.onClick.AddListenerOnce(OnNext);
			stage2NextBtn.onClick.AddListenerOnce(OnNext);
			stage3NextBtn.onClick.AddListenerOnce(OnNext);
			
			stage3PlayBtn.onClick.AddListenerOnce(OnPlay);
			scoreStageNextBtn.onClick.AddListenerOnce(OnPlay);

			scoreLinkBtn.onClick.AddListenerOnce(OnScoreLink);

			tutorialStage = 0;
			// The first panel's Next and Exit buttons are shown here and hidden again in
			// RemoveListeners.
			stage1NextBtn.gameObject.SetActive(true);
			stage1ExitBtn.gameObject.SetActive(true);
			
			// This advance to stage 1 also plays the select blip each time the screen is shown.
			OnNext();
		}

		public void RemoveListeners() {
			backBtn.onClick.RemoveListener(OnBack);
			androidBackBtn.pressed.RemoveListener(OnBack);

			stage1ExitBtn.onClick.RemoveListener(OnBack);
			stage2ExitBtn.onClick.RemoveListener(OnBack);
			stage3ExitBtn.onClick.RemoveListener(OnBack);
			scoreStageExitBtn.onClick.RemoveListener(OnBack);

			stage1NextBtn.onClick.RemoveListener(OnNext);
			stage2NextBtn.onClick.RemoveListener(OnNext);
			stage3NextBtn.onClick.RemoveListener(OnNext);

			stage3PlayBtn.onClick.RemoveListener(OnPlay);
			scoreStageNextBtn.onClick.RemoveListener(OnPlay);

			scoreLinkBtn.onClick.RemoveListener(OnScoreLink);

			stage1NextBtn.gameObject.SetActive(false);
			stage1ExitBtn.gameObject.SetActive(false);
		}

		/// <summary>
		/// The back button, the Android back key and all four Exit buttons land here. After the
		/// swish effect they follow Play, so leaving early also records the tutorial as complete.
		/// </summary>
		void OnBack() {
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
			OnPlay();
		}

		void OnNext() {
			AudioManager.instance.PlaySfx("dustyroom_multimedia_simple_select_blip");

			stage1.SetActive(false);
			stage2.SetActive(false);
			stage3.SetActive(false);
			scoreStage.SetActive(false);

			// The clamp holds the stage between 1 and 4. For example, a further Next at stage 4
			// gives 5, which is held at 4, so the score panel stays up.
			tutorialStage += 1;
			if (tutorialStage < 1) {
				tutorialStage = 1;
			} else if (tutorialStage > 4) {
				tutorialStage = 4;
			}

			switch (tutorialStage) {
				case 1:
					stage1.SetActive(true);
					break;
				case 2:
					stage2.SetActive(true);
					break;
				case 3:
					stage3.SetActive(true);
					break;
				case 4:
					scoreStage.SetActive(true);
					break;
			}

			// Stage 3 offers Next (on to the score panel) only when sylezaOver is 0 and over21
			// is 1. Otherwise it shows Play instead.
			if (stage3.activeSelf) {
				bool showNext = PlayerModel.userDetails.sylezaOver == 0 && PlayerModel.userDetails.over21 == 1;
				stage3NextBtn.gameObject.SetActive(showNext);
				stage3PlayBtn.gameObject.SetActive(!showNext);
			}
		}

		/// <summary>
		/// A profile whose tutorialComplete is already above 0 skips the request. Otherwise "1" is
		/// sent as tutorialComplete, and on success the returned user replaces
		/// PlayerModel.userDetails before continuing. On failure a notice is shown and the player
		/// stays on the tutorial.
		/// </summary>
		void OnPlay() {
			if (PlayerModel.userDetails.tutorialComplete > 0) {
				ContinueToScreen();
				return;
			}

			EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
			Dictionary<string, string> args = new Dictionary<string, string>();
			args.Add("tutorialComplete", "1");
			FindObjectOfType<ZenroLioService>().EditUserDetails(args, delegate(UserResponseVO response)
				{
				EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
				PlayerModel.userDetails = response.user;
				ContinueToScreen();
			}, delegate(Dorromex.Services.ServiceRequest request)
				{
					EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
					EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", delegate()
					{
					}));
				});
		}

		/// <summary>
		/// The forward destinations use Hide and Show, while the BrandSelect fallback uses the back
		/// pair, so its transition runs the other way. For "syleza" the Processing overlay is shown
		/// before ZenroLioGame starts LeaderboardMode.
		/// </summary>
		void ContinueToScreen() {
			if (fromScreen == "syleza") {
				OnNavigation(NavMethod.Hide);

				EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
				FindObjectOfType<ZenroLioGame>().PlayGame<LeaderboardMode>();
			} else if (fromScreen == "classic") {
				OnNavigation(NavMethod.Hide);

				EventManager.TriggerEvent<NavMethod>("ClassicModeHowManyCards", NavMethod.Show);
			} else if (fromScreen == "multiplayer") {
				OnNavigation(NavMethod.Hide);

				EventManager.TriggerEvent<NavMethod>("MultiplayerMainMenu", NavMethod.Show);
			} else {
				OnNavigation(NavMethod.HideOnBack);

				EventManager.TriggerEvent<NavMethod>("BrandSelect", NavMethod.ShowOnBack);
			}
		}

		/// <summary>
		/// Opens a fixed terms page through the platform; the tutorial stage and the wiring are
		/// left as they are.
		/// </summary>
		public void OnScoreLink() {
			Application.OpenURL("https://www.carmaker.example/terms-and-conditions/card-game.html");
		}
	}
}
