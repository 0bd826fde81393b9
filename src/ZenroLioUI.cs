/*
 * Runs the in-game screen of a two-player card duel. At wake it finds the camera, the game and
 * three 3D decks: player 0, player 1, and a shared pile numbered -1. Navigation events then set
 * up, run and tear down a match. A pick on a deck's selected event starts a round: Selected stages
 * camera and card moves, asks the game who won, and hands off to HandleWinner or HandleDraw, which
 * move cards at once and then play timed delayed steps. The animating flag blocks picks until the
 * last step restarts a turn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.Attributes;
using Dorromex.Generics;
using DG.Tweening;
using Dorromex.ExtensionMethods;
using TMPro;

namespace ZenroLio
{
    /// <summary>
    /// Extends Menu, using its canvasGroup, screenName, Hide and slide methods. Scene UI comes in
    /// through public fields, while the decks, camera and game are looked up in Awake.
    /// </summary>
    public class ZenroLioUI : Menu
    {

		public Button backBtn;
        /// <summary>
        /// Fields prefixed p1 belong to player 0's side and p2 to player 1's. ShowHideTurnBars
        /// swaps the large and small versions of the icon, name and count pairs to mark whose turn
        /// it is.
        /// </summary>
        public GameObject p1TurnTextContainer;
        public GameObject p2TurnTextContainer;
        public GameObject p1CardIcon;
        public GameObject p1CardIconSmall;
        public GameObject p2CardIcon;
        public GameObject p2CardIconSmall;
        public GameObject p1TurnBackground;
        public GameObject p2TurnBackground;
        public GameObject p1NameContainer;
        public GameObject p1NameLarge;
        public GameObject p1NameSmall;
        public GameObject p2NameContainer;
        public GameObject p2NameLarge;
        public GameObject p2NameSmall;
        /// <summary>
        /// Round banner, faded in and out each round and left inactive between rounds.
        /// </summary>
        public CanvasGroup roundStatus;
        public GameObject p1CardCountContainer;
        public GameObject p1CardCountLarge;
        public GameObject p1CardCountSmall;
        public GameObject p2CardCountContainer;
        public GameObject p2CardCountLarge;
        public GameObject p2CardCountSmall;
        public GameObject p1StatContainer;
        public GameObject p2StatContainer;
        public GameObject winStatusContainer;
        public GameObject loseStatusContainer;
        public GameObject p1DrawStatusContainer;
        public GameObject p2DrawStatusContainer;

        /// <summary>
        /// Static, and taken once from the pile's resting height in Awake. SetupUI sets the pile to
        /// that height, or 50 units below under the burn rule, so offsets do not add up over
        /// repeated matches.
        /// </summary>
        static float originalDrawDeckYPos;

        /// <summary>
        /// Starts at -1 so the first Update differs from any real count and writes the labels;
        /// after that, labels are rewritten only when a count changes.
        /// </summary>
        int previousP1CardCount = -1;
        int previousP2CardCount = -1;

        private CardDeck3D p1Deck;
        private CardDeck3D p2Deck;
        private CardDeck3D drawCards;
        private DeckCameraControl cameraControl;
        private ZenroLioGame game;

		private AndroidBackButton androidBackBtn;

        private RectTransform p1TurnBarRect;
        /// <summary>
        /// True from a stat pick until the last delayed step of the round restarts a turn. Selected
        /// ignores picks while it is set, and SetupUI clears it for a new match.
        /// </summary>
        private bool animating;

        /// <summary>
        /// Filled in Start from the containers' children. SetupGame writes a name into every label
        /// of each array, so it relies on Start having run.
        /// </summary>
        private TextMeshProUGUI[] p1NameTexts;
        private TextMeshProUGUI[] p2NameTexts;
        private TextMeshProUGUI[] p1CardCountTexts;
        private TextMeshProUGUI[] p2CardCountTexts;

        public override void Awake()
        {
            base.Awake();
            // Scene objects are looked up once. The decks are told apart by playerNum: 0 for the
            // side labelled YOU, 1 for the opponent, -1 for the shared pile.
            cameraControl = FindObjectOfType<DeckCameraControl>();
            game = FindObjectOfType<ZenroLioGame>();
            List<CardDeck3D> decks = FindObjectsOfType<CardDeck3D>().ToList();
            p1Deck = decks.Find(x => x.playerNum == 0);
            p2Deck = decks.Find(x => x.playerNum == 1);
            drawCards = decks.Find(x => x.playerNum == -1);
            // Reading the pile's height here stores the base value that SetupUI places the pile
            // from.
            originalDrawDeckYPos = drawCards.transform.localPosition.y;
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            // Navigation is handled both on the screen's own channel and on the broadcast "All"
            // channel.
            EventManager.StartListening<NavMethod>("Game", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            EventManager.StartListening<GameTimerEvent>("GameTimer", OnGameTimer);
            EventManager.StartListening<MultiplayerMatchEvent>("PrematureMatchEnd", OnPrematureMatchEnd);
            screenName = "Game";
        }

        void Start()
        {
            p1NameTexts = p1NameContainer.GetComponentsInChildren<TextMeshProUGUI>();
            p2NameTexts = p2NameContainer.GetComponentsInChildren<TextMeshProUGUI>();
            p1CardCountTexts = p1CardCountContainer.GetComponentsInChildren<TextMeshProUGUI>();
            p2CardCountTexts = p2CardCountContainer.GetComponentsInChildren<TextMeshProUGUI>();
        }

        public void SetupUI()
        {
            FindObjectOfType<InGameBackground>().Show();
            cameraControl.offset = Vector3.zero;
            cameraControl.ZoomIn(p1Deck, false, true);
            roundStatus.gameObject.SetActive(false);

            // Example: with a base height of 120, the burn rule puts the pile at 70; otherwise it
            // goes back to 120.
            drawCards.transform.localPosition = new Vector3(drawCards.transform.localPosition.x, GameState.burnRule ? originalDrawDeckYPos - 50 : originalDrawDeckYPos, drawCards.transform.localPosition.z);

            // Clears any flag left by an interrupted round so the new match accepts picks.
            animating = false;
        }

        public void SetupGame()
        {
            // garageCard is cleared on both decks before players are bound and the first deal is
            // scheduled.
            p1Deck.garageCard = false;
            p2Deck.garageCard = false;
            p1Deck.SetPlayer(game.GetPlayer(0));
            p2Deck.SetPlayer(game.GetPlayer(1));
            // Dealing inside StartWithPlayer is delayed, so the names below are written before any
            // cards appear.
            StartWithPlayer(game.GetCurrentPlayer());

            string gameStateString = FindObjectOfType<ZenroLioGame>().gameState.GetGameStateString();

            if (gameStateString == "MultiplayerMode")
            {
                // Picks the opponent as whichever of the first two match users does not share the
                // local username: if users[0] is the local user, users[1] is shown.
                string opponentUsername = MultiplayerModel.game.users[0].username == PlayerModel.userDetails.username ? MultiplayerModel.game.users[1].username : MultiplayerModel.game.users[0].username;

                foreach (TextMeshProUGUI tmp in p1NameTexts)
                    tmp.text = "YOU";

                foreach (TextMeshProUGUI tmp in p2NameTexts)
                    tmp.text = opponentUsername;
            }
            else
            {

                foreach (TextMeshProUGUI tmp in p1NameTexts)
                    tmp.text = "YOU";
                foreach (TextMeshProUGUI tmp in p2NameTexts)
                    tmp.text = PlayerModel.brand == Brand.JAGUAR ? "STRATA" : "HILL RANGER";
            }
        }

        void ResetUI()
        {
            FindObjectOfType<InGameBackground>().Hide();
            cameraControl.Reset();
        }

        void ResetGame()
        {
            // Each deck is destroyed only if it was found at wake.
            if (p1Deck != null)
            {
                p1Deck.DestroyDeck();
            }

            if (p2Deck != null)
            {
                p2Deck.DestroyDeck();
            }

            if (drawCards != null)
            {
                drawCards.DestroyDeck();
            }
        }

        public void OnNavigation(NavMethod method)
        {
            // First picks the slide direction: forward navigation enters from the right and leaves
            // to the left, and back navigation does the reverse.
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

            // On either show, setup runs UI, then game, then listeners, so the camera and pile are
            // placed before dealing and picks are wired last. On either hide, listeners come off
            // before the decks are destroyed, and then coroutines are stopped.
            switch (method)
            {
                case NavMethod.ShowOnBack:
                case NavMethod.Show:
                    SetupUI();
                    SetupGame();
                    AddListeners();
                    break;
                case NavMethod.HideOnBack:
                case NavMethod.Hide:
                    RemoveListeners();
                    ResetUI();
                    ResetGame();
                    StopAllCoroutines();
                    break;
                default:
                    break;
            }
        }

        public void Update()
        {
            // Labels are rewritten only when a count differs from the value stored at the end of
            // the previous frame; both counts are then stored for the next comparison.
            if (p1Deck != null && p1Deck.CardCount() != previousP1CardCount)
            {
                foreach (TextMeshProUGUI tmp in p1CardCountTexts)
                    tmp.text = p1Deck.CardCount().ToString();
            }

            if (p2Deck != null && p2Deck.CardCount() != previousP2CardCount)
            {
                foreach (TextMeshProUGUI tmp in p2CardCountTexts)
                    tmp.text = p2Deck.CardCount().ToString();
            }

            previousP1CardCount = p1Deck.CardCount();
            previousP2CardCount = p2Deck.CardCount();
        }

        /// <summary>
        /// In multiplayer, losing focus or pausing while the match screen shows is treated the same
        /// as a confirmed quit. The match then ends early, once: the quit hides the screen, and
        /// regaining focus or resuming does nothing.
        /// </summary>
        void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus && canvasGroup.alpha > 0f && game != null && game.gameState != null && game.gameState.GetGameStateString() == "MultiplayerMode")
                OnBackConfirm();
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus && canvasGroup.alpha > 0f && game != null && game.gameState != null && game.gameState.GetGameStateString() == "MultiplayerMode")
                OnBackConfirm();
        }

        /// <summary>
        /// The winner is known a few steps before HandleGameOver navigates, so nothing moves here.
        /// </summary>
        void OnWinner(Player player)
        {
        }

        public void AddListeners()
        {
            backBtn.onClick.AddListenerOnce(OnBack);
			androidBackBtn.pressed.AddListenerOnce(OnBack);
            game.winnerEvent.AddListenerOnce(OnWinner);
            // The two deck bindings pass the decks in swapped order, so Selected receives the
            // picking deck first and its rival second.
            p1Deck.selected.AddListenerOnce((stat) => Selected(p1Deck, p2Deck, stat));
            p2Deck.selected.AddListenerOnce((stat) => Selected(p2Deck, p1Deck, stat));

            // Uses the same naming rule as SetupGame to pass both names to the GameBegin modal,
            // which is sent with flag false and an empty callback.
            string userUsername = "YOU";
            string opponentUsername = PlayerModel.brand == Brand.JAGUAR ? "STRATA" : "HILL RANGER";

            if (FindObjectOfType<ZenroLioGame>().gameState.GetGameStateString() == "MultiplayerMode")
                opponentUsername = MultiplayerModel.game.users[0].username == PlayerModel.userDetails.username ? MultiplayerModel.game.users[1].username : MultiplayerModel.game.users[0].username;

            EventManager.TriggerEvent<GameModalEvent>("GameBegin", new GameModalEvent(userUsername, opponentUsername, (result) => { }, false));
        }

        public void RemoveListeners()
        {
            game.winnerEvent.RemoveListener(OnWinner);
            backBtn.onClick.RemoveListener(OnBack);
            androidBackBtn.pressed.RemoveListener(OnBack);
            // The deck pick handlers are lambdas and cannot be matched by reference, so all
            // listeners on those events are removed instead.
            p1Deck.selected.RemoveAllListeners();
            p2Deck.selected.RemoveAllListeners();
        }

		void OnBack()
		{
			// Opens the quit confirmation modal. Only a true result leads to OnBackConfirm; a
			// false one leaves the match running.
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
			EventManager.TriggerEvent<GameModalEvent>("ConfirmQuit", new GameModalEvent("", "", (result) =>
			{
				if (result)
				{
                    OnBackConfirm();
				}
			}, false));
		}

        /// <summary>
        /// CancelInvoke stops pending invokes before the screen is torn down. The queued round
        /// steps are coroutines, stopped by the hide's StopAllCoroutines, so none act on
        /// destroyed decks.
        /// </summary>
        void OnBackConfirm()
        {
            CancelInvoke();
            // GameBegin is raised again, this time with empty names and flag true, before the game
            // state is told the match ended early.
            EventManager.TriggerEvent<GameModalEvent>("GameBegin", new GameModalEvent("", "", (r) => { }, true));
            game.gameState.EndGameEarly();
            // Tears this screen down with back navigation, then shows Home as a back navigation.
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("Home", NavMethod.ShowOnBack);
        }

        void StartWithPlayer(Player player)
        {
            // Both deals are scheduled one second out. After dealing, each deck is placed for play
            // and its top card flipped, with true only for the starter. The camera zooms onto the
            // starter's deck 0.2 seconds after its deal completes.
            CardDeck3D currentDeck = p1Deck.player == player ? p1Deck : p2Deck;
            CardDeck3D opponentDeck = p1Deck.player == player ? p2Deck : p1Deck;

            this.Invoke(() =>
            {
                currentDeck.Deal(() =>
                {
                    currentDeck.PositionForGameplay();
                    currentDeck.FlipTopCard(true);

                    this.Invoke(() => cameraControl.ZoomIn(currentDeck, false, true), 0.2f);
                });
            }, 1f);

            this.Invoke(() =>
            {
                opponentDeck.Deal(() =>
                {
                    opponentDeck.PositionForGameplay();
                    opponentDeck.FlipTopCard(false);
                });
            }, 1f);

            // Turn bars are set immediately, before either deal runs.
            ShowHideTurnBars(currentDeck);
        }

        void Selected(CardDeck3D selected, CardDeck3D opponent, CardStat stat)
        {
            // ignore selections while a round is animating
            if (animating) return;
            animating = true;
            Debug.Log("Selected card");
            AudioManager.instance.PlaySfx("StB_VEH_Jaguar_F-Type_Door_Locking_Mech_V1");

            // Top cards are read twice: by role (picker and rival) for the first moves, and by
            // seat (player 0 and 1) for the highlights.
            Card3D opponentCard = opponent.TopCard();
            Card3D selectedCard = selected.TopCard();

            Card3D p1Card = p1Deck.TopCard();
            Card3D p2Card = p2Deck.TopCard();

            // Player 0's card gets a brand colour and player 1's card gets grey, whichever side
            // picked.
            Color32 selectHightlight = PlayerModel.brand == Brand.JAGUAR ? new Color32(159, 27, 50, 255) : new Color32(1, 90, 44, 255);
            Color32 oppHightlight = new Color32(129, 129, 129, 255);
            p2Card.HighlightStat(stat, oppHightlight);
            p1Card.HighlightStat(stat, selectHightlight);

            // Steps are chained by a running delay: camera pull-back and picker card move at 0.5
            // s, rival card move at 1.5 s, then camera tilt and the verdict both at 2.0 s after
            // the pick.
            float delay = 0.5f;
            this.Invoke(() =>
            {
                // The camera pull-back is shorter when isIPad is set: -460 instead of -620 on
                // local Z.
                float moveAmount = SafeZoneController.isIPad ? -460 : -620;
                cameraControl.transform.DOLocalMoveX(98, 1f);
                cameraControl.transform.DOLocalMoveZ(moveAmount, 1f);

                // The picker's card shifts 10 units, with sign set by its seat, and the rival's
                // card the same amount the other way, so the two cards separate.
                float xMove = selected == p1Deck ? 10f : -10f;
                selectedCard.transform.DOLocalMoveX(xMove, 1f);
            }, delay); delay += 1f;

            this.Invoke(() =>
            {
                float xMove = selected == p1Deck ? 10f : -10f;
                opponentCard.transform.DOLocalMoveX(-xMove, 0.5f);
            }, delay); delay += 0.5f;
            this.Invoke(() =>
            {
                float yMove = SafeZoneController.isIPad ? -200 : -260;
                cameraControl.transform.DOLocalMoveY(yMove, 0.5f);
                cameraControl.transform.DOLocalRotate(new Vector3(-27, 0, 0), 0.5f);
            }, delay); delay += 0.5f;

            this.Invoke(() =>
            {
                // A null winner means the stat tied, which goes to HandleDraw. Otherwise the decks
                // are sorted into winning and losing by comparing the winner with the picker's
                // player.
                Player winner = game.WhoWinsTurn(stat);
                if (winner != null)
                {
                    CardDeck3D winningDeck = winner == selected.player ? selected : opponent;
                    CardDeck3D losingDeck = winner == selected.player ? opponent : selected;
                    HandleWinner(winner, winningDeck, losingDeck);
                    return;
                }

                HandleDraw(selected, opponent);
            }, delay);
        }

        void HandleDraw(CardDeck3D selected, CardDeck3D opponent)
        {
            AudioManager.instance.PlaySfx("Deep Button");

            Card3D p1Card = p1Deck.TopCard();
            Card3D p2Card = p2Deck.TopCard();
            roundStatus.gameObject.SetActive(true);
            roundStatus.alpha = 0;
            roundStatus.DOFade(1f, 0.2f);
            winStatusContainer.SetActive(false);
            loseStatusContainer.SetActive(false);
            // The draw banner follows the current player, not the picker: player 0's container
            // shows when it is player 0's turn, otherwise player 1's.
            if (game.GetCurrentPlayer() == game.GetPlayer(0))
            {
                p1DrawStatusContainer.SetActive(true);
                p2DrawStatusContainer.SetActive(false);
            }
            else
            {
                p1DrawStatusContainer.SetActive(false);
                p2DrawStatusContainer.SetActive(true);
            }

            // Both banners show the value each top card last had selected.
            foreach (TextMeshProUGUI tmp in p1StatContainer.GetComponentsInChildren<TextMeshProUGUI>())
                tmp.text = p1Card.lastSelectedValue.value.text;

            foreach (TextMeshProUGUI tmp in p2StatContainer.GetComponentsInChildren<TextMeshProUGUI>())
                tmp.text = p2Card.lastSelectedValue.value.text;

            // On a draw, each player's top card goes under the shared pile, the selecting
            // player's first, as GameState adds them. The pile is claimed by the next round's
            // winner; under the burn rule it stays out of play.
            drawCards.WinCard(selected, false);
            drawCards.WinCard(opponent, false);
            // Timeline from the draw: banner fades out at 3.3 s, camera levels at 4.0 s, both
            // cards flip at 4.5 s, cards return to local origin at 5.3 s, decks are repositioned
            // and the camera moved at 5.8 s, and the next-turn check runs at 6.8 s.
            float delay = 3.1f + 0.2f;

            this.Invoke(() =>
            {
                roundStatus.DOFade(0f, 0.2f).OnComplete(()=>roundStatus.gameObject.SetActive(false));
            }, delay);
            delay += 0.2f;

            // The extra half second is a pause between the banner fading and the camera levelling.
            delay += 0.5f;

            this.Invoke(() =>
            {
                cameraControl.transform.DOLocalMoveY(0, 0.5f);
                cameraControl.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
            }, delay); delay += 0.5f;

            this.Invoke(() =>
            {
                p1Card.GetComponent<CardFlip>().Flip();
                p2Card.GetComponent<CardFlip>().Flip();
            }, delay); delay += 0.8f;

            this.Invoke(() =>
            {
                p1Card.transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f);
                p2Card.transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f);
            }, delay); delay += 0.5f;

            // return cards to the deck
            this.Invoke(() =>
            {
                p1Card.StopVideo();
                p2Card.StopVideo();
                p1Deck.PositionForGameplay();
                p2Deck.PositionForGameplay();
            }, delay);

            this.Invoke(() =>
            {
                // The camera returns to X -68 on player 0's turn and to 264 on player 1's, at Y 0
                // and Z -363.
                float moveAmount = game.GetCurrentPlayer() == game.GetPlayer(0) ? -68 : 264;
                cameraControl.transform.DOLocalMove(new Vector3(moveAmount, 0f, -363f), 1f);
            }, delay); delay++;

            // Give back control to the player. 
            Player gameWinner = game.HasAnyoneWonGame();

            // The game-over result is read when the draw is handled, and the stored value is used
            // when this step runs. If no one has won, a turn restarts one second later with the
            // same current player.
            this.Invoke(() =>
            {
                if (gameWinner != null)
                {
                    // show game over screen
                    HandleGameOver(gameWinner);
                }
                else
                {
                    // The current player's top card gets true and the other side's gets false,
                    // matching what the first deal does for the starter.
                    bool p1 = game.GetCurrentPlayer() == game.GetPlayer(0);
                    // set the correct card to face the player
                    p1Deck.FlipTopCard(p1);
                    p2Deck.FlipTopCard(!p1);

                    this.Invoke(() =>
                    {
                        game.StartPlayersTurn(game.GetCurrentPlayer());
                        animating = false;
                    }, 1f);
                }
            }, delay);
        }

        void HandleWinner(Player winningPlayer, CardDeck3D winningCardDeck, CardDeck3D losingCardDeck)
        {
            Debug.Log("HandleWinner");
            // The sound is picked by which seat won.
            if (winningCardDeck == p1Deck)
            {
                AudioManager.instance.PlaySfx("Engine on + accelerate_V3");
            }
            else
            {
                AudioManager.instance.PlaySfx("V8closest DRIVEBY_");
            }
            Card3D p1Card = p1Deck.TopCard();
            Card3D p2Card = p2Deck.TopCard();

            // Returns before any card moves or animation when either top card or either deck is
            // missing.
            if (p1Card == null || p2Card == null)
            {
                return;
            }

            if (winningCardDeck == null || losingCardDeck == null)
            {
                return;
            }

            // This collects the pile cards won this round so they can be animated beside the
            // winning card. The list stays empty under the burn rule, because the loser's card then
            // goes to the pile.
            List<Card3D> wonDrawCards = new List<Card3D>();

            // Under the burn rule, the loser's card goes to the pile with animation and the winner
            // keeps its own card. Otherwise the winner takes the whole pile, then the loser's
            // card.
            if (GameState.burnRule)
            {
                drawCards.WinCard(losingCardDeck, true);
                winningCardDeck.KeepCard();
            }
            else
            {
                // The count is read once because each WinCard removes a card from the pile, and
                // each top card is recorded before it moves. Example: a pile of 2 gives two passes
                // and two recorded cards.
                int drawCardCount = drawCards.CardCount();
                for (int i = 0; i < drawCardCount; i++)
                {
                    Card3D dcard = drawCards.TopCard();
                    wonDrawCards.Add(dcard);
                    // add cards one at a time to play an anim
                    winningCardDeck.WinCard(drawCards, false);
                }
                // play the animation on the last card only
                winningCardDeck.WinCard(losingCardDeck, true);
            }


            // Winning and losing cards are set by seat: player 0's card wins unless the winning
            // deck is player 1's.
            Card3D winningCard = p1Card;
            Card3D losingCard = p2Card;

            if (winningCardDeck == p2Deck)
            {
                winningCard = p2Card;
                losingCard = p1Card;
            }
            roundStatus.gameObject.SetActive(true);
            roundStatus.alpha = 0;
            roundStatus.DOFade(1f, 0.2f);
            // Shows the win banner if player 0's seat won and the lose banner otherwise; both draw
            // banners are hidden.
            if (winningPlayer == p1Deck.player)
            {
                winStatusContainer.SetActive(true);
                p1DrawStatusContainer.SetActive(false);
                p2DrawStatusContainer.SetActive(false);
                loseStatusContainer.SetActive(false);
            }
            else
            {
                winStatusContainer.SetActive(false);
                p1DrawStatusContainer.SetActive(false);
                p2DrawStatusContainer.SetActive(false);
                loseStatusContainer.SetActive(true);
            }

            foreach (TextMeshProUGUI tmp in p1StatContainer.GetComponentsInChildren<TextMeshProUGUI>())
                tmp.text = p1Card.lastSelectedValue.value.text;

            foreach (TextMeshProUGUI tmp in p2StatContainer.GetComponentsInChildren<TextMeshProUGUI>())
                tmp.text = p2Card.lastSelectedValue.value.text;

            // Starts the same way as a draw: banner fades out at 3.3 s, camera levels at 4.0 s,
            // cards flip at 4.5 s, and the losing card moves at 5.3 s.
            float delay = 3.1f + 0.2f;

            this.Invoke(() =>
            {
                roundStatus.DOFade(0f, 0.2f).OnComplete(() => roundStatus.gameObject.SetActive(false));
            }, delay);
            delay += 0.2f;

            delay += 0.5f;

            this.Invoke(() =>
            {
                cameraControl.transform.DOLocalMoveY(0, 0.5f);
                cameraControl.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.5f);
            }, delay); delay += 0.5f;

            this.Invoke(() =>
            {
                p1Card.GetComponent<CardFlip>().Flip();
                p2Card.GetComponent<CardFlip>().Flip();
            }, delay); delay += 0.8f;

            this.Invoke(() =>
            {
                // Under the burn rule the losing card returns to local origin; otherwise it slides
                // to the winning card's X and sits just behind it at Z + 0.15.
                if (GameState.burnRule)
                {
                    losingCard.transform.DOLocalMove(new Vector3(0, 0, 0), 0.25f);
                }
                else
                {
                    losingCard.transform.DOLocalMoveX(winningCard.transform.localPosition.x, 0.25f);
                    losingCard.transform.DOLocalMoveZ(winningCard.transform.localPosition.z + 0.15f, 0.25f);
                }
            }, delay);

            // Won pile cards start at 5.3 s, 0.1 s apart. Each is first set to the winning card's
            // world Z, so its local slide to the winning card's spot at Z + 0.15 starts in that
            // plane.
            foreach (Card3D drawCard in wonDrawCards)
            {
                this.Invoke(() =>
                {
                    drawCard.transform.position = new Vector3(
                        drawCard.transform.position.x,
                        drawCard.transform.position.y,
                        winningCard.transform.position.z
                    );

                    drawCard.transform.DOLocalMove(new Vector3(
                        winningCard.transform.localPosition.x,
                        winningCard.transform.localPosition.y,
                        winningCard.transform.localPosition.z + 0.15f
                    ), 0.5f);
                }, delay);

                delay += 0.1f;
            }

            // Worked timing: with 2 won cards the delay reaches 5.5, and adding 0.5 gives 6.0;
            // with none it is 5.3 plus 0.25, giving 5.55. The return step runs 0.1 s earlier (5.9
            // or 5.45), decks reposition half a second after that, and the final check follows one
            // second later.
            delay += wonDrawCards.Count > 0 ? 0.5f : 0.25f;

            this.Invoke(() =>
            {
                p1Card.transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f);
                p2Card.transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f);
                foreach (Card3D drawCard in wonDrawCards)
                {
                    drawCard.transform.DOLocalMove(new Vector3(0, 0, 0), 0.5f);
                }
                // Every per-card step is scheduled before this step's time, so clearing the list
                // here leaves none of them without a card.
                wonDrawCards.Clear();
            }, delay - 0.1f); delay += 0.5f;

            // return cards to the deck
            this.Invoke(() =>
            {
                p1Card.StopVideo();
                p2Card.StopVideo();
                p1Deck.PositionForGameplay();
                p2Deck.PositionForGameplay();
            }, delay);

            this.Invoke(() =>
            {
                // The camera settles at X -68 when player 0's deck won and at 264 when player 1's
                // won.
                float moveAmount = winningCardDeck == p1Deck ? -68 : 264;
                cameraControl.transform.DOLocalMove(new Vector3(moveAmount, 0f, -363f), 1f);
            }, delay); delay++;

            // Give back control to the player. 
            Player gameWinner = game.HasAnyoneWonGame();

            // As in a draw, the game-over result is read when the round is handled. Otherwise the
            // winner's top card faces its owner, the turn bars move to the winner, and one second
            // later the winner starts the next turn and picks are allowed again.
            this.Invoke(() =>
            {
                if (gameWinner != null)
                {
                    // show game over screen
                    HandleGameOver(gameWinner);
                }
                else
                {
                    bool p1 = winningCardDeck == p1Deck;
                    // set the correct card to face the player
                    p1Deck.FlipTopCard(p1);
                    p2Deck.FlipTopCard(!p1);
                    ShowHideTurnBars(winningCardDeck);
                    this.Invoke(() =>
                    {
                        // start the turn for the one who won.
                        game.StartPlayersTurn(winningPlayer);
                        animating = false;
                    }, 1f);
                }
            }, delay);
        }

        void OnGameTimer(GameTimerEvent gameTimerEvent)
        {
        }

        /// <summary>
        /// Ends without calling EndGameEarly: it hides, cleans up the game, tears down with back
        /// navigation and shows Home, stopping coroutines last.
        /// </summary>
        void OnPrematureMatchEnd(MultiplayerMatchEvent e)
        {
            Hide();
            // do not trigger games end, just EndGame
            game.CleanUp();
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("Home", NavMethod.ShowOnBack);
            StopAllCoroutines();
        }

        /// <summary>
        /// Hides, cleans up and tears down with forward navigation. It then shows the summary
        /// screen for leaderboard-mode games, or the end screen for any other mode.
        /// </summary>
        void HandleGameOver(Player winner)
        {
            Hide();
            game.CleanUp();
            OnNavigation(NavMethod.Hide);
			if (ZenroLioGame.lastGameSummary.gameStateType == "LeaderboardMode")
			{
				EventManager.TriggerEvent<NavMethod>("GameSummary", NavMethod.Show);
			}
			else
			{
				EventManager.TriggerEvent<NavMethod>("EndScreen", NavMethod.Show);
			}
			StopAllCoroutines();
        }

        /// <summary>
        /// Editor hook that runs the game-over path with no winner.
        /// </summary>
        [ExposeMethodInEditor]
        public void TestGameOver()
        {
            HandleGameOver(null);
        }

        /// <summary>
        /// Any deck other than player 0's, null included, gets the player 1 layout. The given side
        /// gets its turn text, background, and large icon, name and card count; the other side gets
        /// the small versions.
        /// </summary>
        void ShowHideTurnBars(CardDeck3D winningDeckIN)
        {
            if (winningDeckIN == p1Deck)
            {
                p1TurnTextContainer.SetActive(true);
                p2TurnTextContainer.SetActive(false);
                p1TurnBackground.SetActive(true);
                p2TurnBackground.SetActive(false);
                p1CardIcon.SetActive(true);
                p1CardIconSmall.SetActive(false);
                p2CardIcon.SetActive(false);
                p2CardIconSmall.SetActive(true);
                p1NameLarge.SetActive(true);
                p1NameSmall.SetActive(false);
                p2NameLarge.SetActive(false);
                p2NameSmall.SetActive(true);
                p1CardCountLarge.SetActive(true);
                p1CardCountSmall.SetActive(false);
                p2CardCountLarge.SetActive(false);
                p2CardCountSmall.SetActive(true);
            }
            else
            {
                p1TurnTextContainer.SetActive(false);
                p2TurnTextContainer.SetActive(true);
                p1TurnBackground.SetActive(false);
                p2TurnBackground.SetActive(true);
                p1CardIcon.SetActive(false);
                p1CardIconSmall.SetActive(true);
                p2CardIcon.SetActive(true);
                p2CardIconSmall.SetActive(false);
                p1NameLarge.SetActive(false);
                p1NameSmall.SetActive(true);
                p2NameLarge.SetActive(true);
                p2NameSmall.SetActive(false);
                p1CardCountLarge.SetActive(false);
                p1CardCountSmall.SetActive(true);
                p2CardCountLarge.SetActive(true);
                p2CardCountSmall.SetActive(false);
            }
        }
    }
}
