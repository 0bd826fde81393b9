/*
 * Runs the home menu. On show it opens the shared bars with "showTT", hooks its buttons, and
 * decides whether the Syleza button or the single-player button is visible based on the user
 * details. Other code can set the static flag to ask for that choice to be worked out again; the
 * next Update does so and clears the flag. The play buttons route to the tutorial when
 * tutorialComplete is 0, recording which mode to return to, and otherwise go straight to that
 * mode's screen.
 */
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using Dorromex.Mobile;

using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using TMPro;
using System.Collections.Generic;

namespace ZenroLio
{
    public class HomeScreenUI : Menu
    {
        public Button syleZaBtn;
        public PulseButton singlePlayerBtn;
        public PulseButton multiplayerBtn;
        public RectTransform footer;
        public RectTransform options;
		/// <summary>
		/// Setting this to true makes the next Update call SetVisibleOptions once and then reset
		/// the flag.
		/// </summary>
		public static bool sylezaToggleChanged;

        private ZenroLioGame game;
        private AndroidBackButton androidBackBtn;

        public override void Awake()
        {
            base.Awake();
            game = FindObjectOfType<ZenroLioGame>();

            EventManager.StartListening<NavMethod>("Home", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            screenName = "Home";
        }

        private void Start()
        {

        }

		private void Update()
		{
			if (HomeScreenUI.sylezaToggleChanged)
			{
				SetVisibleOptions();
				HomeScreenUI.sylezaToggleChanged = false;
			}
		}

		public void AddListeners()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "showTT", true },
            };

            // The bars are shown here and hidden in RemoveListeners, so they stay paired with this
            // screen's visibility.
            BarsUI.instance.Show("Home", parameters, null, null);

            syleZaBtn.onClick.AddListenerOnce(OnSyleZaBtn);
            // PulseButton takes a PulseButtonClick callback rather than a UnityEvent listener, and
            // RemoveCallback takes no argument.
            singlePlayerBtn.AddCallback(new PulseButtonClick(OnSinglePlayerBtn));
            multiplayerBtn.AddCallback(new PulseButtonClick(OnMultiplayerBtn));
			androidBackBtn.pressed.AddListenerOnce(OnBack);
        }

        public void RemoveListeners()
        {
			
            BarsUI.instance.Hide();

            syleZaBtn.onClick.RemoveListener(OnSyleZaBtn);

            singlePlayerBtn.RemoveCallback();
            multiplayerBtn.RemoveCallback();
			androidBackBtn.pressed.RemoveListener(OnBack);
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
					SetVisibleOptions();
					break;
				case NavMethod.HideOnBack:
				case NavMethod.Hide:
					RemoveListeners();
					break;
			}
		}
		
		/// <summary>
		/// Pressing back here returns to brand selection, sliding with the back-navigation
		/// direction.
		/// </summary>
		public void OnBack()
		{
			// Play sfx
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent<NavMethod>("BrandSelect", NavMethod.ShowOnBack);
		}
		
        private void OnSyleZaBtn()
        {
			// Play sfx
			AudioManager.instance.PlaySfx("F_TYPE_FIRE_UP_PULL_AWAY_V1");

			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("Syleza", NavMethod.Show);
		}
		

		private void OnSinglePlayerBtn()
        {
			// Any value other than 0 counts as a finished tutorial. When it is 0, fromScreen
			// "classic" records where the tutorial should lead.
			if (PlayerModel.userDetails.tutorialComplete == 0)
            {
				OnNavigation(NavMethod.Hide);
				TutorialUI.fromScreen = "classic";
				EventManager.TriggerEvent<NavMethod>("Tutorial", NavMethod.Show);
				return;
			}

			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("ClassicModeHowManyCards", NavMethod.Show);
		}

        private void OnMultiplayerBtn()
		{
			// Play sfx
			AudioManager.instance.PlaySfx("CAR_GAS PEDAL SOUND_V1");

			// Same check as single player, but the tutorial records "multiplayer" and the normal
			// path opens the multiplayer main menu.
			if (PlayerModel.userDetails.tutorialComplete == 0)
			{
				OnNavigation(NavMethod.Hide);
				TutorialUI.fromScreen = "multiplayer";
				EventManager.TriggerEvent<NavMethod>("Tutorial", NavMethod.Show);
				return;
			}

			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("MultiplayerMainMenu", NavMethod.Show);
		}

		private void SetVisibleOptions()
		{
			// The Syleza button takes the single-player slot only when over21 is 1 and
			// sylezaOver is 0. Exactly one of the two is ever active.
			bool ageSyleza = PlayerModel.userDetails.over21 == 1 && PlayerModel.userDetails.sylezaOver == 0;

			syleZaBtn.gameObject.SetActive(ageSyleza);
			singlePlayerBtn.gameObject.SetActive(!ageSyleza);
		}
	}
}
