/*
 * Runs the waiting screen for a random multiplayer game until both players are ready, the game is
 * declined, the server fails or the countdown runs out. Each show resets a one-second countdown,
 * sends this player's ready call 1.5 seconds later and polls the server's game data once a second.
 * All three of these are driven by Unity's Invoke, so CancelInvoke on hide or back stops them
 * together. Each poll reply replaces MultiplayerModel.game; when both users are ready, the first
 * listed user builds and uploads a shuffled deck and then starts the game, while the other keeps
 * polling until the status reads "in_progress". Both paths then switch the player's brand to the
 * game's brand and launch multiplayer play. The shared timerRunning flag ends the countdown and
 * makes late ready and poll replies drop out; errors, a "game_over" status or a countdown reaching
 * zero lead back to the multiplayer main menu.
 */
using UnityEngine;
using Dorromex.Services;
using TMPro;
using UnityEngine.UI;
using Dorromex.Messaging;
using Dorromex.Mobile;
using System.Collections.Generic;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
	public class MultiplayerRandomCountdownUI : Menu
	{
        /// <summary>
        /// CountdownTick subtracts before it checks and its first call runs as soon as the screen
        /// is shown. The value drops to 30 at once, and about 30 one-second ticks later it reaches
        /// 0 and backs out.
        /// </summary>
        public const int MAX_COUNTDOWN_TIME = 31;

        public TextMeshProUGUI jaguarOpponentNameText;
        public TextMeshProUGUI solnoNorOpponentNameText;

        /// <summary>
        /// Created once in Awake; its pressed event is subscribed on each show and unsubscribed on
        /// each hide.
        /// </summary>
        private AndroidBackButton androidBackBtn;

        /// <summary>
        /// Seconds left before an automatic back-out; reset to MAX_COUNTDOWN_TIME on every show.
        /// </summary>
        private int countdownTimer;
        /// <summary>
        /// True from show until the screen is left, a server error, a declined game or deck
        /// creation. While it is false the countdown stops rescheduling and the ready and poll
        /// callbacks ignore their replies.
        /// </summary>
        private bool timerRunning;

        /// <summary>
        /// Looked up on each show in AddListeners; every server call in this class goes through it.
        /// </summary>
        private ZenroLioService service;

        public override void Awake()
		{
            base.Awake();

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            // Also listening to the broadcast "All" event means a navigation sent to every screen
            // reaches this one too.
            EventManager.StartListening<NavMethod>("MultiplayerRandomCountdown", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "MultiplayerRandomCountdown";
        }

        public void AddListeners()
        {
            service = FindObjectOfType<ZenroLioService>();
            
            androidBackBtn.pressed.AddListenerOnce(OnBackBtn);

            // The opponent is whichever of the two users is not the signed-in player.
            string opponentUsername = MultiplayerModel.game.users[0].username == PlayerModel.userDetails.username ? MultiplayerModel.game.users[1].username : MultiplayerModel.game.users[0].username;
            // Both name labels get the same text, whichever brand is shown.
            jaguarOpponentNameText.text = opponentUsername;
            solnoNorOpponentNameText.text = opponentUsername;

            // The countdown restarts from the full value on every show, including a ShowOnBack.
            countdownTimer = MAX_COUNTDOWN_TIME;
            timerRunning = true;
            // Called directly rather than through Invoke, so the first decrement happens at once
            // and the tick schedules its own successor.
            CountdownTick();

            // The first poll runs immediately; every later one is scheduled from
            // CheckForStartGameCallback.
            CheckForStartGame();
        }

        public void RemoveListeners()
        {
            androidBackBtn.pressed.RemoveListener(OnBackBtn);

            // Stops the countdown, polling and the delayed ready call on every hide, back or not;
            // showing the screen starts them again.
            timerRunning = false;
            CancelInvoke();
        }

        public void OnNavigation(NavMethod method)
        {
            // Plays the slide animation that matches the direction of navigation.
            switch(method)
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

            // Both kinds of show start a fresh session, and both kinds of hide tear it down.
            switch(method)
            {
                case NavMethod.ShowOnBack:
                case NavMethod.Show:
                    AddListeners();
                    AcceptChallenge();
                    break;
                case NavMethod.HideOnBack:
                case NavMethod.Hide:
                    RemoveListeners();
                    break;
            }
        }

        private void OnBackBtn()
        {
            // Plays a sound effect before leaving.
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnBack();
        }

        private void OnBack()
        {
            // Pending countdown, poll and ready calls are cancelled before the game is cleared, so
            // none of them runs against a null game.
            CancelInvoke();

            // The end-game request is sent only while a game is still held, so a second back-out
            // skips it.
            if (MultiplayerModel.game != null)
            {
                // The reply and error of EndGame are both ignored, and the local game is cleared
                // without waiting for the server.
                service.EndGame(MultiplayerModel.game.id, (MPGameResponseVO response) => { }, (ServiceRequest request) => { });
                MultiplayerModel.game = null;
            }

            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("MultiplayerMainMenu", NavMethod.ShowOnBack);
        }

        private void AcceptChallenge()
        {
            // Invoked by name, so CancelInvoke stops it when the player backs out within 1.5
            // seconds.
            Invoke("OnYesBtn", 1.5f);
        }

        private void CheckForStartGame()
        {
            // Uses the game held in MultiplayerModel, so a game must be set before the screen is
            // shown.
            service.GetGameData(MultiplayerModel.game.id, CheckForStartGameCallback, CheckForStartGameError);
        }

        private void StartGame()
        {
            // Reached only from SetGameDataCallback, after the deck for this game has been stored
            // on the server.
            service.StartGame(MultiplayerModel.game.id, StartGameCallback, StartGameError);
        }

        private void CreateNewGameData()
        {
            // Stopping the timer here ends the countdown, so it cannot back out while the deck is
            // being uploaded.
            timerRunning = false;

            MPGameDataVO gameData = new MPGameDataVO();
            // The brand sent is the creating player's current brand, and both players later switch
            // to it.
            gameData.brand = PlayerModel.brand == Brand.JAGUAR ? "jaguar" : "solnonor";

            // The brand string chosen above also picks the card resource, so "jaguar" and
            // "solnonor" must match the values checked elsewhere.
            DeckVO deckVO = JsonUtility.FromJson<DeckVO>(Resources.Load<TextAsset>(gameData.brand == "jaguar" ? "Data/jaguarCardData" : "Data/solnoNorCardData").text);
            // The creator's own unlocks decide which Super ZenroLio cards both players can draw.
            RemoveLockedCardsFromDeckVO(deckVO);

            // Ids are positions in the filtered list and are set before the shuffle. With three
            // cards left, the ids are 0, 1 and 2, and a shuffle might give the order 2, 0, 1.
            int index = 0;
            foreach (CardVO cardVO in deckVO.cards)
            {
                cardVO.id = index++;
            }

            deckVO.cards.Shuffle();

            string cardIds = "";
            foreach(CardVO cardVO in deckVO.cards)
            {
                cardIds += cardVO.id + ",";
            }
            // Drops the trailing comma, so "2,0,1," becomes "2,0,1".
            cardIds = cardIds.Remove(cardIds.Length - 1);

            gameData.cardIds = cardIds;
            // Hand size and burn rule are fixed for every random game.
            gameData.handSize = 5;
            gameData.burnRule = false;

            service.SetGameData(MultiplayerModel.game.id, gameData, SetGameDataCallback, SetGameDataError);
        }

        /// <summary>
        /// Locked cards are gathered first and removed after the loop, because removing from a List
        /// while iterating it with foreach throws.
        /// </summary>
        private void RemoveLockedCardsFromDeckVO(DeckVO deckVO)
        {
            List<CardVO> cardsToRemove = new List<CardVO>();

            // Without user details no lock rule runs, so nothing is removed and the lock flags
            // keep their loaded values.
            if (PlayerModel.userDetails != null)
            {
                foreach (CardVO cardVO in deckVO.cards)
                {
                    // Each card is first unlocked, so only the Super ZenroLio rule below can lock
                    // it.
                    cardVO.locked = false;

                    // Super ZenroLio cards stay locked unless sylezaOver is non-zero or the
                    // player holds a QR code whose hash matches the card.
                    if (cardVO.carType == "Super ZenroLio" && PlayerModel.userDetails.sylezaOver == 0)
                    {
                        cardVO.locked = true;

                        foreach (QRCodeVO qrCodeVO in PlayerModel.userQRCodes)
                        {
                            if (qrCodeVO.hash == cardVO.qrCode)
                            {
                                cardVO.locked = false;
                                break;
                            }
                        }

                        if (cardVO.locked)
                        {
                            cardsToRemove.Add(cardVO);
                        }
                    }
                }
            }

            foreach (CardVO cardVO in cardsToRemove)
            {
                deckVO.cards.Remove(cardVO);
            }
        }

        private void OnYesBtn()
        {
            service.SetReadyPlayer(MultiplayerModel.game.id, SetReadyPlayerCallback, SetReadyPlayerError);
        }

        private void CountdownTick()
        {
            // After the flag is cleared the chain ends, because no further tick is scheduled.
            if (!timerRunning) return;

            countdownTimer -= 1;
            // Running out of time is handled the same way as pressing back: the game is ended on
            // the server and the menu is shown.
            if (countdownTimer <= 0)
            {
                OnBack();
                return;
            }

            Invoke("CountdownTick", 1.0f);
        }

        #region callbacks

        private void SetReadyPlayerCallback(MPGameResponseVO response)
        {
            // A reply that arrives after the screen was left does not bring the game back.
            if (!timerRunning) return;

            MultiplayerModel.game = response.game;
        }

        private void SetReadyPlayerError(ServiceRequest request)
        {
            // The countdown is stopped so it cannot navigate away behind the popup; the popup's
            // callback performs the back-out instead.
            timerRunning = false;

            EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", () =>
            {
                OnBack();
            }));
        }

        private void CheckForStartGameCallback(MPGameResponseVO response)
        {
            // A reply that arrives after the screen was left is dropped, so the game is not
            // brought back and polling stays stopped.
            if (!timerRunning) return;

            MultiplayerModel.game = response.game;
            // A "game_over" status while waiting is reported as the opponent declining.
            if (MultiplayerModel.game.gameStatus == "game_over")
            {
                timerRunning = false;

                EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "The opponent chose not to accept the game", () =>
                {
                    OnBack();
                }));
                return;
            }

            // Both users ready means one of two things: the game is already running, or the deck
            // still has to be created.
            if (MultiplayerModel.game.users[0].ready == 1 && MultiplayerModel.game.users[1].ready == 1)
            {
                // Whichever side sees "in_progress" switches to the game's brand, keeping the old
                // one in PlayerModel.previousBrand, then stops all pending calls and launches
                // play.
                if (MultiplayerModel.game.gameStatus == "in_progress")
                {
                    PlayerModel.forcedBrandChange = true;
                    PlayerModel.previousBrand = PlayerModel.brand;
                    PlayerModel.brand = MultiplayerModel.game.gameData.brand == "jaguar" ? Brand.JAGUAR : Brand.SOLNONOR;

                    timerRunning = false;
                    CancelInvoke();
                    OnNavigation(NavMethod.Hide);
                    EventManager.TriggerEvent("Processing", NavMethod.Show);
                    FindObjectOfType<ZenroLioGame>().PlayGame<MultiplayerMode>();
                    return;
                }

                // Only the first listed user creates the deck, so the two players never both
                // upload one. This return also stops polling for the creator.
                if (MultiplayerModel.game.users[0].username == PlayerModel.userDetails.username)
                {
                    CreateNewGameData();
                    return;
                }
            }

            // Polls again every second until the game ends, starts, or the countdown runs out;
            // CancelInvoke on hide stops it.
            Invoke("CheckForStartGame", 1);
        }

        private void CheckForStartGameError(ServiceRequest request)
        {
            // Stops the countdown before showing the error popup; dismissing the popup backs out.
            timerRunning = false;

            EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", () =>
            {
                OnBack();
            }));
        }

        private void StartGameCallback(MPGameResponseVO response)
        {
            // The creator's path, reached after SetGameData and StartGame have both succeeded. It
            // mirrors the "in_progress" branch of the poll callback.
            MultiplayerModel.game = response.game;

            PlayerModel.forcedBrandChange = true;
            PlayerModel.previousBrand = PlayerModel.brand;
            PlayerModel.brand = MultiplayerModel.game.gameData.brand == "jaguar" ? Brand.JAGUAR : Brand.SOLNONOR;

            // Cancels any countdown tick or poll still pending before the screen is hidden and
            // play begins.
            CancelInvoke();
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent("Processing", NavMethod.Show);
            FindObjectOfType<ZenroLioGame>().PlayGame<MultiplayerMode>();
        }

        private void StartGameError(ServiceRequest request)
        {
            // A failure to start the game ends in the same error popup and back-out as the other
            // server errors.
            timerRunning = false;

            EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", () =>
            {
                OnBack();
            }));
        }

        private void SetGameDataCallback(MPGameResponseVO response)
        {
            // Keeps the game returned with the stored deck, then asks the server to start it.
            MultiplayerModel.game = response.game;
            StartGame();
        }

        private void SetGameDataError(ServiceRequest request)
        {
            // Stops the countdown so the popup's callback is the only way out of the screen.
            timerRunning = false;

            EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", () =>
            {
                OnBack();
            }));
        }

        #endregion
    }
}
