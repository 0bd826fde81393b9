/*
 * Lets the inviter choose a starting hand of 5, 10 or 15 cards, stored in
 * GameState.startingHandSize and later sent with the deck by the countdown screen. Each choice
 * hides this screen and shows the burn-rule screen. Back ends the newly created server game,
 * clears MultiplayerModel.game and returns to Home. Listeners and the shared bars exist only while
 * the screen is shown.
 */
using UnityEngine;
using Dorromex.ExtensionMethods;
using Dorromex.Services;
using Dorromex.Messaging;
using Dorromex.Mobile;

namespace ZenroLio
{
    public class MultiplayerModeHowManyCardsUI : Menu
    {
        public PulseButton fiveCardsButton;
        public PulseButton tenCardsButton;
        public PulseButton fifteenCardsButton;

        AndroidBackButton androidBackBtn;

        public override void Awake()
        {
            base.Awake();

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            // Listens on its own name, which both the invite screen and the burn-rule screen's
            // back send, and on "All".
            EventManager.StartListening<NavMethod>("MultiplayerModeHowManyCardsUI", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "MultiplayerModeHowManyCardsUI";
        }

        public void AddListeners()
        {
            // The bars' back action and the hardware back key both call OnBack.
            BarsUI.instance.Show("MultiplayerModeHowManyCardsUI", null, OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
            fiveCardsButton.AddCallback(OnFiveCardsButton);
            tenCardsButton.AddCallback(OnTenCardsButton);
            fifteenCardsButton.AddCallback(OnFifteenCardsButton);
        }

        public void RemoveListeners()
        {
            BarsUI.instance.Hide();
            androidBackBtn.pressed.RemoveListener(OnBack);
            fiveCardsButton.RemoveCallback();
            tenCardsButton.RemoveCallback();
            fifteenCardsButton.RemoveCallback();
        }

        public void OnNavigation(NavMethod method)
        {
            // Forward moves enter from the right, back moves from the left; the second switch
            // attaches or detaches listeners to match.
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
            // Fire-and-forget: the reply and any error are ignored, and MultiplayerModel.game is
            // cleared at once without waiting.
            FindObjectOfType<ZenroLioService>().EndGame(MultiplayerModel.game.id, delegate (MPGameResponseVO response)
            {

            }, delegate (ServiceRequest request)
            {

            });
            MultiplayerModel.game = null;
        }

        /// <summary>
        /// Back jumps to Home rather than the invite screen, and ends the created game.
        /// </summary>
        void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            CancelInvoke();
            // EndGame runs before navigation, while MultiplayerModel.game still holds the id it
            // sends.
            EndGame();
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("Home", NavMethod.ShowOnBack);
        }

        void OnFiveCardsButton()
        {
            // The value waits in GameState until CreateNewGameData puts it in the game data;
            // StartGame later copies the server's value back.
            GameState.startingHandSize = 5;
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("MultiplayerModeDropPlayedCards", NavMethod.Show);
        }
        void OnTenCardsButton()
        {
            GameState.startingHandSize = 10;
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("MultiplayerModeDropPlayedCards", NavMethod.Show);
        }
        void OnFifteenCardsButton()
        {
            GameState.startingHandSize = 15;
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("MultiplayerModeDropPlayedCards", NavMethod.Show);
        }
    }
}
