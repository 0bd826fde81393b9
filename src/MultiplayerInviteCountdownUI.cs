/*
 * Waits on an invited opponent: a countdown from MAX_COUNTDOWN_TIME ticks once a second while a
 * poll of the server game also runs once a second, and a looping DOTween sequence animates the rev
 * counter of the player's brand. Showing the screen starts all three; hiding it, going back or
 * expiry stops them through the shared timerRunning flag, CancelInvoke and DOKill. Each poll
 * copies the server game into MultiplayerModel.game and then reports a declined game, keeps
 * waiting, or joins a game already in progress. When this player is the first listed user, it
 * builds a shuffled deck, posts it with the chosen hand size and burn rule, and starts the match.
 * Expiry ends the server game and swaps to the no-players-found panel, whose buttons lead to solo
 * play or a new invite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dorromex.ExtensionMethods;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.Services;
using Dorromex.Util;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace ZenroLio
{
    public class MultiplayerInviteCountdownUI : Menu
    {
        /// <summary>
        /// Countdown length in seconds, since CountdownTick subtracts one per one-second Invoke;
        /// the first tick runs at once, so the label starts at 01:59 and expiry comes about 119
        /// seconds after showing.
        /// </summary>
        public const int MAX_COUNTDOWN_TIME = 120;

        public Button backBtn;
        public TextMeshProUGUI jaguarCountdownText;
        public TextMeshProUGUI solnoNorCountdownText;
        public GameObject searchingContainer;
        public GameObject noPlayersFoundContainer;
        public PulseButton playSoloBtn;
        public PulseButton inviteAgain;

        AndroidBackButton androidBackBtn;

        /// <summary>
        /// Seconds left; reset to MAX_COUNTDOWN_TIME on every show and lowered only by
        /// CountdownTick.
        /// </summary>
        int countdownTimer;

        public Image jaguarRevCounterForeground;
        public Image solnoNorRevCounterForeground;

        /// <summary>
        /// Gate checked by CountdownTick, CheckForStartGame and the GetGameData reply; clearing it
        /// stops both loops at their next run even when an Invoke is already queued, and makes a
        /// reply that arrives after hiding do nothing.
        /// </summary>
        bool timerRunning = false;

        ZenroLioService service;

        bool hasCancelled = false;

        public override void Awake()
        {
            base.Awake();

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            // Besides its own name, the screen also answers NavMethod events sent to "All", so one
            // broadcast can show or hide it along with other screens listening there.
            EventManager.StartListening<NavMethod>("MultiplayerInviteCountdown", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "MultiplayerInviteCountdown";
        }

        void Start()
        {
            // Cached for OnBack, TimerExpired, StartGame and CreateNewGameData; CheckForStartGame
            // looks the service up again before each poll.
            service = FindObjectOfType<ZenroLioService>();
        }

        public void AddListeners()
        {
            backBtn.onClick.AddListenerOnce(OnBackBtn);
            androidBackBtn.pressed.AddListenerOnce(OnBackBtn);
            playSoloBtn.AddCallback(OnPlaySolo);
            inviteAgain.AddCallback(OnInviteAgain);

            // Reset the panels on every show, since an earlier expiry leaves the no-players-found
            // panel showing.
            searchingContainer.SetActive(true);
            noPlayersFoundContainer.SetActive(false);

            timerRunning = true;
            countdownTimer = MAX_COUNTDOWN_TIME;
            // The first tick runs now rather than after a second, so the label changes as soon as
            // the screen appears.
            CountdownTick();

            // Each call builds a new looping sequence; RemoveListeners kills it when the screen
            // hides.
            AnimateRevCounter();

            // Polling starts a second after showing; Invoke finds the method by its string name,
            // so renaming CheckForStartGame or CountdownTick without changing these strings stops
            // the loops without a compile error.
            Invoke("CheckForStartGame", 1.0f);
        }

        public void RemoveListeners()
        {
            backBtn.onClick.RemoveListener(OnBackBtn);
            androidBackBtn.pressed.RemoveListener(OnBackBtn);
            playSoloBtn.RemoveCallback();
            inviteAgain.RemoveCallback();

            // Every hide, back or not, stops the countdown, polling and rev counter animation;
            // AddListeners starts them again on show.
            timerRunning = false;
            // CancelInvoke with no argument drops every pending Invoke on this component, both the
            // next countdown tick and the next poll.
            CancelInvoke();
            // DOKill finds the looping sequence through SetTarget in AnimateRevCounter; both
            // images are killed so whichever one was animated stops.
            jaguarRevCounterForeground.DOKill();
            solnoNorRevCounterForeground.DOKill();
        }

        public void OnNavigation(NavMethod method)
        {
            // Forward moves slide in from the right and out to the left, back moves the reverse.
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

            // Listener wiring follows visibility, so every show restarts the countdown, polling
            // and animation from the start.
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

        void OnBackBtn()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnBack();
        }

        void OnBack()
        {
            // The server game is ended only if one exists; both callbacks are empty, so the reply
            // and any error are ignored and navigation goes on at once.
            if (MultiplayerModel.game != null)
            {
                service.EndGame(MultiplayerModel.game.id, delegate (MPGameResponseVO response)
                {

                }, delegate (ServiceRequest request)
                {

                });
            }

            timerRunning = false;
            // Clearing the model and the flag together makes a GetGameData reply that lands later
            // return early before it touches the game.
            MultiplayerModel.game = null;
            CancelInvoke();
            OnNavigation(NavMethod.HideOnBack);
            // Back from here returns to the multiplayer main menu, which is also where every error
            // popup on this screen leads.
            EventManager.TriggerEvent<NavMethod>("MultiplayerMainMenu", NavMethod.ShowOnBack);
        }

        void CountdownTick()
        {
            if (!timerRunning)
            {
                return;
            }

            // Decrement before display: from 120 the first label is 01:59, and the tick that
            // reaches 0 shows 00:00 and expires instead of scheduling another.
            countdownTimer--;
            jaguarCountdownText.text = getTimeString(countdownTimer);
            solnoNorCountdownText.text = getTimeString(countdownTimer);

            if (countdownTimer <= 0)
            {
                TimerExpired();
            }
            else
            {
                Invoke("CountdownTick", 1.0f);
            }
        }

        /// <summary>
        /// Stops the countdown and the poll, shows the no-players-found panel, then ends the server
        /// game without waiting for its reply and clears MultiplayerModel.game.
        /// </summary>
        void TimerExpired()
        {
            timerRunning = false;
            CancelInvoke();

            searchingContainer.SetActive(false);
            noPlayersFoundContainer.SetActive(true);

            service.EndGame(MultiplayerModel.game.id, delegate (MPGameResponseVO response)
            {

            }, delegate (ServiceRequest request)
            {

            });
            MultiplayerModel.game = null;
        }

        void CheckForStartGame()
        {
            if (!timerRunning)
            {
                return;
            }

            service = FindObjectOfType<ZenroLioService>();
            // Each poll replaces MultiplayerModel.game with the server's copy, so the ready flags
            // and status checked below are at most about a second old.
            service.GetGameData(MultiplayerModel.game.id, delegate (MPGameResponseVO response)
            {
                // The reply can land after back, hide or expiry has cleared timerRunning;
                // returning here keeps a late reply from overwriting the model or navigating.
                if (!timerRunning)
                {
                    return;
                }

                MultiplayerModel.game = response.game;

                // A game_over status while waiting is reported as a refused invite; polling stops
                // because it is not rescheduled, and closing the popup runs OnBack.
                if (MultiplayerModel.game.gameStatus == "game_over")
                {
                    timerRunning = false;
                    EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "The opponent chose not to accept the game", delegate ()
                    {
                        OnBack();
                    }));
                }
                else
                {
                    // Both users must report ready == 1 before anything starts; until then the
                    // poll reschedules itself each second.
                    if (MultiplayerModel.game.users[0].ready == 1 && MultiplayerModel.game.users[1].ready == 1)
                    {
                        // An in_progress game was already started by the other side, so this
                        // player only adopts the game's brand and enters the match.
                        if (MultiplayerModel.game.gameStatus == "in_progress")
                        {
                            // The current brand is saved in previousBrand and forcedBrandChange is
                            // set before the switch; any brand string other than "jaguar" maps to
                            // SOLNONOR.
                            PlayerModel.forcedBrandChange = true;
                            PlayerModel.previousBrand = PlayerModel.brand;
                            PlayerModel.brand = (MultiplayerModel.game.gameData.brand == "jaguar") ? Brand.JAGUAR : Brand.SOLNONOR;
                            timerRunning = false;
                            CancelInvoke();
                            OnNavigation(NavMethod.Hide);
                            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
                            FindObjectOfType<ZenroLioGame>().PlayGame<MultiplayerMode>();
                        }
                        else
                        {
                            // Only the first listed user builds and posts the deck, so just one
                            // client sends game data; the other keeps polling until the status
                            // turns in_progress.
                            if (MultiplayerModel.game.users[0].username == PlayerModel.userDetails.username)
                            {
                                CreateNewGameData();
                            }
                            else
                            {
                                Invoke("CheckForStartGame", 1.0f);
                            }
                        }
                    }
                    else
                    {
                        Invoke("CheckForStartGame", 1.0f);
                    }
                }
            }, delegate (ServiceRequest request)
            {
                // A failed poll stops the loops and leaves only the way back.
                timerRunning = false;
                EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", delegate ()
                {
                    OnBack();
                }));
            });
        }

        void StartGame()
        {
            service.StartGame(MultiplayerModel.game.id, delegate (MPGameResponseVO response)
            {
                MultiplayerModel.game = response.game;
                CancelInvoke();
                // Hand size and burn rule are copied back from the server's game data, so
                // GameState matches what was posted before the match is played.
                GameState.startingHandSize = MultiplayerModel.game.gameData.handSize;
                GameState.burnRule = MultiplayerModel.game.gameData.burnRule;
                // Hide runs RemoveListeners, which also clears timerRunning and kills the rev
                // counter tween before the match starts.
                OnNavigation(NavMethod.Hide);
                EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
                FindObjectOfType<ZenroLioGame>().PlayGame<MultiplayerMode>();
            }, delegate (ServiceRequest request)
            {
                timerRunning = false;
                EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", delegate ()
                {
                    OnBack();
                }));
            });
        }

        void CreateNewGameData()
        {
            MPGameDataVO gameData = new MPGameDataVO();

            // The deck file follows the player's current brand, and the same brand string is sent,
            // which the other client reads at the in_progress branch to set its own brand.
            gameData.brand = (PlayerModel.brand == Brand.JAGUAR) ? "jaguar" : "solnonor";
            DeckVO deckVO = JsonUtility.FromJson<DeckVO>(Resources.Load<TextAsset>((gameData.brand == "jaguar") ? "Data/jaguarCardData" : "Data/solnoNorCardData").text);
            // Locked cards are removed before ids are assigned, so ids run without gaps from 0 to
            // the card count minus one.
            RemoveLockedCardsFromDeckVO(deckVO);

            int id = 0;
            foreach (CardVO card in deckVO.cards)
            {
                card.id = id;
                ++id;
            }
            // The shuffled order is what gets sent; ids are fixed first, so each id still names
            // one card of the unshuffled deck.
            deckVO.cards.Shuffle();

            string cardIds = "";
            foreach (CardVO card in deckVO.cards)
            {
                cardIds += card.id + ",";
            }
            // Trims the trailing comma, e.g. shuffled ids 2, 0, 1 build "2,0,1," and send "2,0,1";
            // this needs at least one card, since an empty string gives Remove an index of -1,
            // which throws.
            gameData.cardIds = cardIds.Remove(cardIds.Length - 1);

            // Hand size and burn rule were set by the how-many-cards and drop-played-cards screens
            // before this one was shown.
            gameData.handSize = GameState.startingHandSize;
            gameData.burnRule = GameState.burnRule;

            service.SetGameData(MultiplayerModel.game.id, gameData, delegate (MPGameResponseVO response)
            {
                MultiplayerModel.game = response.game;
                // StartGame runs only after the server holds the deck; polling is not rescheduled
                // in this branch, though the countdown keeps ticking until StartGame hides the
                // screen.
                StartGame();
            }, delegate (ServiceRequest request)
            {
                EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", delegate ()
                {
                    OnBack();
                }));
            });
        }

        /// <summary>
        /// Locks "Super ZenroLio" cards unless sylezaOver is non-zero or the user owns a QR code
        /// matching the card's qrCode hash; with no user details nothing is removed.
        /// </summary>
        void RemoveLockedCardsFromDeckVO(DeckVO deckVO)
        {
            // Cards are collected here and removed after the loop, because removing from
            // deckVO.cards inside the foreach would throw.
            List<CardVO> cardsToRemove = new List<CardVO>();

            if (PlayerModel.userDetails != null)
            {
                foreach (CardVO cardVO in deckVO.cards)
                {
                    // Every card is first marked unlocked, so any locked value read from the JSON
                    // is cleared.
                    cardVO.locked = false;

                    // remove "Super ZenroLio" class cards if user does not have access
                    if (cardVO.carType == "Super ZenroLio" && PlayerModel.userDetails.sylezaOver == 0)
                    {
                        cardVO.locked = true;
                        // One matching QR hash is enough to unlock the card, hence the break.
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

        void OnPlaySolo()
        {
            // Hide runs RemoveListeners first, which stops every loop on this screen before the
            // single-player card count screen appears.
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("ClassicModeHowManyCards", NavMethod.Show);
        }

        void OnInviteAgain()
        {
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("MultiplayerInvitePlayer", NavMethod.Show);
        }

        void AnimateRevCounter()
        {
            // Only the image of the player's current brand is animated; the other keeps its fill.
            Image revCounterForeground = (PlayerModel.brand == Brand.JAGUAR) ? jaguarRevCounterForeground : solnoNorRevCounterForeground;

            Sequence seq = DOTween.Sequence();
            TweenerCore<float, float, FloatOptions> tween = null;
            // One setter writes fillAmount for all six tweens, which differ only in range and
            // duration.
            DOSetter<float> setter = delegate (float x)
            {
                revCounterForeground.fillAmount = x;
            };

            // Each tween starts where the last ended, 0 to 0.2666 to 0.0666 to 0.5833 to 0.3666 to
            // 0.8 and back to 0, so the fill never jumps; one cycle takes 0.25+0.25+0.5+1+0.5+1 =
            // 3.5 seconds.
            tween = DOTween.To(setter, 0.0f, 0.2666f, 0.25f);
            seq.Append(tween);

            tween = DOTween.To(setter, 0.2666f, 0.0666f, 0.25f);
            seq.Append(tween);

            tween = DOTween.To(setter, 0.0666f, 0.5833f, 0.5f);
            seq.Append(tween);

            tween = DOTween.To(setter, 0.5833f, 0.3666f, 1.0f);
            seq.Append(tween);

            tween = DOTween.To(setter, 0.3666f, 0.8f, 0.5f);
            seq.Append(tween);

            tween = DOTween.To(setter, 0.8f, 0.0f, 1.0f);
            seq.Append(tween);

            // -1 loops forever; ending at 0, where the first tween starts, keeps the loop
            // seamless, and SetTarget is what lets DOKill in RemoveListeners stop it.
            seq.SetLoops(-1);
            seq.SetTarget(revCounterForeground);
        }

        string getTimeString(int totalSeconds)
        {
            int s = totalSeconds;
            // s / 60 is already integer division, so FloorToInt gets a whole number; 119 gives m =
            // 1 and s = 59, shown as "01:59".
            int m = Mathf.FloorToInt(s / 60);
            s -= m * 60;

            // Each part below 10 gets a leading zero; minutes of 100 or more print all their
            // digits.
            return ((m < 10) ? "0" + m.ToString() + ":" : m.ToString() + ":") + ((s < 10) ? "0" + s.ToString() : s.ToString());
        }
    }
}
