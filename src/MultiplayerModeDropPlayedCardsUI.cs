/*
 * Asks whether the burn rule applies and records the answer in GameState.burnRule, which the
 * countdown screen later sends to the server with the deck. Yes and no differ only in that value,
 * and both move on to the invite countdown. Back returns to the hand-size screen with ShowOnBack,
 * leaving the created game and the chosen hand size in place.
 */
using UnityEngine;
using Dorromex.ExtensionMethods;
using Dorromex.Services;
using Dorromex.Messaging;
using Dorromex.Mobile;

namespace ZenroLio
{
    public class MultiplayerModeDropPlayedCardsUI : Menu
    {
        public PulseButton yesBtn;
        public PulseButton noBtn;

        AndroidBackButton androidBackBtn;

        ZenroLioGame game;

        public override void Awake()
        {
            base.Awake();

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            game = FindObjectOfType<ZenroLioGame>();
            EventManager.StartListening<NavMethod>("MultiplayerModeDropPlayedCards", OnNavigation);
            // The "All" subscription lets a broadcast navigation event reach this screen too.
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "MultiplayerModeDropPlayedCards";
        }

        public void AddListeners()
        {
            // The shared bars route their back action to OnBack, the same method the hardware back
            // key calls.
            BarsUI.instance.Show("MultiplayerModeDropPlayedCards", null, OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
            yesBtn.AddCallback(OnYes);
            noBtn.AddCallback(OnNo);
        }

        public void RemoveListeners()
        {
            BarsUI.instance.Hide();
            androidBackBtn.pressed.RemoveListener(OnBack);
            yesBtn.RemoveCallback();
            noBtn.RemoveCallback();
        }

        public void OnNavigation(NavMethod method)
        {
            // Forward moves enter from the right and leave to the left, back moves the reverse;
            // the second switch attaches or detaches listeners to match.
            switch (method)
            {
                case NavMethod.Show:
                    PushOnFromRight();
                    break;
                case NavMethod.Hide:
                    PushOffToLeft();
                    break;
                case NavMethod.ShowOnBack:
                    PushOnFromLeft();
                    break;
                case NavMethod.HideOnBack:
                    PushOffToRight();
                    break;
            }

            switch (method)
            {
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

        void EndGame()
        {
            FindObjectOfType<ZenroLioService>().EndGame(MultiplayerModel.game.id, delegate (MPGameResponseVO response)
            {

            }, delegate (ServiceRequest request)
            {

            });
            MultiplayerModel.game = null;
        }

        void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            // CancelInvoke drops any Invoke pending on this component before leaving.
            CancelInvoke();
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("MultiplayerModeHowManyCardsUI", NavMethod.ShowOnBack);
        }

        void OnYes()
        {
            // Set before the countdown is shown; its CreateNewGameData reads GameState.burnRule
            // when it builds the game data.
            GameState.burnRule = true;
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("MultiplayerInviteCountdown", NavMethod.Show);
        }

        void OnNo()
        {
            GameState.burnRule = false;
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("MultiplayerInviteCountdown", NavMethod.Show);
        }
    }
}
