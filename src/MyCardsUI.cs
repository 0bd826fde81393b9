/*
 * Shows the player's cards as two 3D carousels, one per brand, and lets them swipe through, flip
 * cards and watch each card's video. Awake loads a single card data file and splits it by brand
 * into two Deck components, then finds the two CardDeck3D objects in the scene. Each show marks
 * locked cards, rebuilds both 3D decks and sets up the camera. It then selects the brand and model
 * requested through the static showBrand and showModel fields, clearing them after use. Swipes
 * scroll the current deck and taps flip its top card; only the top card's video is played. When
 * the static lockedButtonClicked becomes true, Update opens the QR screen for the current top
 * card. Hiding removes listeners and gestures and destroys the 3D decks.
 */
using UnityEngine;
using Dorromex.Services;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Dorromex.Messaging;
using System;
using System.Collections.Generic;
using Dorromex.Mobile;
using Dorromex.ExtensionMethods;
using DigitalRubyShared;
using System.Linq;

namespace ZenroLio
{
	public class MyCardsUI : Menu
	{
        public Button jagBtn;
        public Image selectedUnderline;
        public GameObject selectedUnderlineBackground;
        public Button solnoNorBtn;
        public TextMeshProUGUI jaguarText;
        public TextMeshProUGUI jaguarSelectedText;
        public TextMeshProUGUI solnonorText;
        public TextMeshProUGUI solnonorSelectedText;

        /// <summary>
        /// Set true on show and false on hide; Update does nothing while it is false.
        /// </summary>
        private bool isVisible;

        private CardDeck3D jagDeck3D;
        private CardDeck3D solnonorDeck3D;

        private AndroidBackButton androidBackBtn;

        private RectTransform selectedUnderlineRect;

        private DeckCameraControl cameraControl;
        private ZenroLioGame game;

        /// <summary>
        /// The full card list from the data file, kept so Setup can set the lock flags on each
        /// show.
        /// </summary>
        private DeckVO deckVO;

        /// <summary>
        /// Read on the next show to choose the brand tab, then reset to null.
        /// </summary>
        public static string showBrand;
        /// <summary>
        /// Read on the next show to scroll to that model, then reset to null; Update also fills it
        /// before opening the QR screen.
        /// </summary>
        public static string showModel;
        /// <summary>
        /// Polled by Update only while the screen is visible, and cleared as soon as it is handled.
        /// </summary>
        public static bool lockedButtonClicked;

        /// <summary>
        /// Filled once in Awake from the brand-filtered card lists and reused on every show.
        /// </summary>
        private Deck jagDeck;
        private Deck solnonorDeck;

        /// <summary>
        /// Set by OnJag or OnSolnoNor; swipes, taps, the zoom check and all video calls act on this
        /// deck.
        /// </summary>
        private CardDeck3D currentDeck;

        private SwipeGestureRecognizer leftSwipeGesture;
        private SwipeGestureRecognizer rightSwipeGesture;
        private TapGestureRecognizer tapGesture;

        private Camera gameCamera;

        /// <summary>
        /// Blocks a second swipe until 0.6 seconds after the last one.
        /// </summary>
        private bool stillSwiping;

        private Color32 jagColor = new Color32(165, 44, 65, 255);
        private Color32 solnoNorColor = new Color32(0, 90, 43, 255);

        private bool clearUnused = true;

        public override void Awake()
        {
            base.Awake();

            // Both Deck components must exist before LoadCardJSON populates them.
            jagDeck = gameObject.AddComponent<Deck>();
            solnonorDeck = gameObject.AddComponent<Deck>();
            LoadCardJSON();

            cameraControl = FindObjectOfType<DeckCameraControl>();
            game = FindObjectOfType<ZenroLioGame>();

            selectedUnderlineRect = selectedUnderline.GetComponent<RectTransform>();

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            List<CardDeck3D> decks = FindObjectsOfType<CardDeck3D>().ToList();
            // playerNum 0 is taken as the Jaguar deck and 1 as the SolnoNor deck; both must exist
            // in the scene or later calls will fail.
            jagDeck3D = decks.Find(x => x.playerNum == 0);
            solnonorDeck3D = decks.Find(x => x.playerNum == 1);

            EventManager.StartListening<NavMethod>("MyCards", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "MyCards";
        }

        void Start()
        {
            // The 3D game camera casts the tap rays in OnTap.
            gameCamera = FindObjectOfType<GameCamera3D>().GetComponent<Camera>();
            // The gestures are created once here; they are registered with FingersScript only
            // while the screen is shown.
            leftSwipeGesture = new SwipeGestureRecognizer();
            leftSwipeGesture.Direction = SwipeGestureRecognizerDirection.Left;
            leftSwipeGesture.DirectionThreshold = 1.0f;
            leftSwipeGesture.MinimumDistanceUnits = 0.7f;

            rightSwipeGesture = new SwipeGestureRecognizer();
            rightSwipeGesture.Direction = SwipeGestureRecognizerDirection.Right;
            rightSwipeGesture.DirectionThreshold = 1.0f;
            rightSwipeGesture.MinimumDistanceUnits = 0.7f;

            tapGesture = new TapGestureRecognizer();
        }

        public void Update()
        {
            if (!isVisible) return;

            if (lockedButtonClicked)
            {
                // The flag is reset first, so one click opens the QR screen only once.
                lockedButtonClicked = false;

                // The QR screen is told which card to show through the same static fields that
                // this screen reads on its own show.
                Card3D card = currentDeck.TopCard();
                showBrand = card.card.vo.brand;
                showModel = card.card.vo.model;

                OnNavigation(NavMethod.Hide);
                EventManager.TriggerEvent("QR", NavMethod.Show);
            }
        }

        public void OnNavigation(NavMethod method)
        {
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
                case NavMethod.ShowOnBack:
                case NavMethod.Show:
                    {
                        // Set before Setup so that Update can respond as soon as the screen is
                        // shown.
                        isVisible = true;

                        AddListeners();
                        // The 3D decks are rebuilt on every show, because CleanUp destroys them on
                        // hide.
                        Setup();

                        // Cleared before the brand is chosen; only OnJag sets it back to true,
                        // OnSolnoNor leaves it unchanged.
                        clearUnused = false;

                        // A null brand opens on Jaguar; any value other than "jaguar" opens
                        // SolnoNor.
                        if (showBrand == null || showBrand == "jaguar")
                        {
                            OnJag();
                        }
                        else
                        {
                            OnSolnoNor();
                        }

                        // Reset so that a later show without a request opens on Jaguar.
                        showBrand = null;

                        // Runs after OnJag or OnSolnoNor so currentDeck is already the requested
                        // brand's deck.
                        if (showModel != null)
                        {
                            ScrollToModel();
                            showModel = null;
                        }
                        break;
                    }
                case NavMethod.HideOnBack:
                case NavMethod.Hide:
                    {
                        isVisible = false;

                        RemoveListeners();
                        CleanUp();
                        break;
                    }
            }
        }

        public void Setup()
        {
            // Uses the same lock rule as the multiplayer deck builder, but locked cards stay in
            // the list and are only flagged here.
            if (PlayerModel.userDetails != null)
            {
                foreach (CardVO cardVO in deckVO.cards)
                {
                    cardVO.locked = false;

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
                    }
                }
            }

            DateTime startTime = DateTime.Now;

            // Clears a swipe lock that may still be set from the 0.6 second window before the last
            // hide.
            stillSwiping = false;

            // The garage flag is set on both decks before they are populated.
            jagDeck3D.garageCard = true;
            solnonorDeck3D.garageCard = true;

            jagDeck3D.Populate(jagDeck);
            solnonorDeck3D.Populate(solnonorDeck);

			// The camera first zooms to the Jaguar deck; OnJag or OnSolnoNor then moves it to the
			// chosen deck.
			cameraControl.offset = new Vector3(0, 5, 0);
            cameraControl.ZoomIn(jagDeck3D, true, false);
			cameraControl.SetToMyCards();

            jagDeck3D.PositionForCarousel(true);
            solnonorDeck3D.PositionForCarousel(false);

            // The brand buttons are shown here and hidden again in RemoveListeners.
            ToggleBrandButtons(true);

            TimeSpan ts = DateTime.Now - startTime;
            // Logs how long the lock pass, deck building and camera setup took.
            Debug.Log("Setting up cards took " + ts.TotalMilliseconds + "ms");
        }

        private void ScrollToModel()
        {
            // Scrolls the current deck one card at a time until the top card's model equals
            // showModel.
            while(currentDeck.TopCard().card.vo.model != showModel)
            {
                currentDeck.ScrollCard();
            }

            // Both carousels are positioned again after scrolling, so card positions match the new
            // order.
            jagDeck3D.PositionForCarousel(true);
            solnonorDeck3D.PositionForCarousel(false);
        }

        private void LoadCardJSON()
        {
            // The data file holds both brands; cards are split by their brand string, and a card
            // with any other brand joins neither deck.
            string json = Resources.Load<TextAsset>("Data/cardData").text;
            deckVO = JsonUtility.FromJson<DeckVO>(json);

            DeckVO jagDeckVO = new DeckVO() { cards = deckVO.cards.FindAll(x => x.brand == "jaguar") };
            DeckVO solnonorDeckVO = new DeckVO() { cards = deckVO.cards.FindAll(x => x.brand == "solnonor") };

            jagDeck.Populate(jagDeckVO);
            solnonorDeck.Populate(solnonorDeckVO);
        }

        public void CleanUp()
        {
            // Videos on both ends of the current deck are stopped and the camera is reset before
            // the 3D decks are destroyed.
            StopTopCard();
            StopBottomCard();
            cameraControl.Reset();

            jagDeck3D.DestroyDeck();
            solnonorDeck3D.DestroyDeck();
        }

        public void AddListeners()
        {
			// The top bar is shown with OnBack as its back action, so it behaves like the hardware
			// back button.
			BarsUI.instance.Show("MyCards", new Dictionary<string, object> { { "isDualBrand", true }, { "allCardsDisabled", true } }, OnBack);

            androidBackBtn.pressed.AddListenerOnce(OnBack);

            jagBtn.onClick.AddListenerOnce(OnJag);
            solnoNorBtn.onClick.AddListenerOnce(OnSolnoNor);

            // Gestures are registered and subscribed here and undone in RemoveListeners, so
            // handlers do not pile up across repeated shows.
            FingersScript.Instance.AddGesture(leftSwipeGesture);
            FingersScript.Instance.AddGesture(rightSwipeGesture);
            FingersScript.Instance.AddGesture(tapGesture);
            leftSwipeGesture.StateUpdated += OnLeftSwipe;
            rightSwipeGesture.StateUpdated += OnRightSwipe;
            tapGesture.StateUpdated += OnTap;
        }

        public void RemoveListeners()
        {
			BarsUI.instance.Hide();

            androidBackBtn.pressed.RemoveListener(OnBack);

            jagBtn.onClick.RemoveListener(OnJag);
            solnoNorBtn.onClick.RemoveListener(OnSolnoNor);

            FingersScript.Instance.RemoveGesture(leftSwipeGesture);
            FingersScript.Instance.RemoveGesture(rightSwipeGesture);
            FingersScript.Instance.RemoveGesture(tapGesture);
            leftSwipeGesture.StateUpdated -= OnLeftSwipe;
            rightSwipeGesture.StateUpdated -= OnRightSwipe;
            tapGesture.StateUpdated -= OnTap;

            ToggleBrandButtons(false);

            // Stops the top card's video when the screen is hidden.
            StopTopCard();
        }

        void OnJag()
        {
            // Stops the video of the previously selected deck before currentDeck changes.
            StopTopCard();

            // Only the Jaguar tab sets this flag back to true.
            clearUnused = true;

            currentDeck = jagDeck3D;

            // The underline slides under the button over 0.5 seconds and its colour fades over 0.2
            // seconds.
            selectedUnderlineRect.DOLocalMoveX(jagBtn.transform.localPosition.x, 0.5f).SetEase(Ease.InOutCubic);
            selectedUnderline.DOColor(jagColor, 0.2f);

            cameraControl.MoveTo(jagDeck3D);

            jaguarText.gameObject.SetActive(false);
            jaguarSelectedText.gameObject.SetActive(true);
            solnonorText.gameObject.SetActive(true);
            solnonorSelectedText.gameObject.SetActive(false);

            // The video starts 0.5 seconds later, as the underline finishes sliding; PlayTopCard
            // does nothing if the deck has been emptied by then.
            Invoke("PlayTopCard", 0.5f);
        }

        void OnSolnoNor()
        {
            // Stops the video of the previously selected deck before switching.
            StopTopCard();

            currentDeck = solnonorDeck3D;

            selectedUnderlineRect.DOLocalMoveX(solnoNorBtn.transform.localPosition.x, 0.5f).SetEase(Ease.InOutCubic);
            selectedUnderline.DOColor(solnoNorColor, 0.2f);

            cameraControl.MoveTo(solnonorDeck3D);

            jaguarText.gameObject.SetActive(true);
            jaguarSelectedText.gameObject.SetActive(false);
            solnonorText.gameObject.SetActive(false);
            solnonorSelectedText.gameObject.SetActive(true);

            // Delayed to match the 0.5 second underline slide, as in OnJag.
            Invoke("PlayTopCard", 0.5f);
        }

        void DoPlayTopCard()
        {
            PlayTopCard();
        }

        void OnBack()
        {
            // Plays a sound effect, then goes back to the brand selection screen.
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent("BrandSelect", NavMethod.ShowOnBack);
        }

        void OnLeftSwipe(GestureRecognizer gesture)
        {
            // Swipes are ignored while any card of the current deck is zoomed toward the camera.
            if (IsAnyCardZoomedTowardsCamera()) return;

            if (gesture.State == GestureRecognizerState.Ended)
            {
                // A finished swipe within 0.6 seconds of the last one is dropped, so one card
                // moves per swipe.
                if (stillSwiping) return;

                stillSwiping = true;
                this.Invoke(() => { stillSwiping = false; }, 0.6f);

                // Both ends of the deck are stopped before the swipe. After it, the new top card
                // is played and the bottom card is stopped again, so only the top card's video
                // runs.
                StopTopCard();
                StopBottomCard();
                currentDeck.SwipeLeft();
                PlayTopCard();
                StopBottomCard();
            }
        }

        void OnRightSwipe(GestureRecognizer gesture)
        {
            // Same zoom guard and 0.6 second lock as OnLeftSwipe; only the scroll direction
            // differs.
            if (IsAnyCardZoomedTowardsCamera()) return;

            if (gesture.State == GestureRecognizerState.Ended)
            {
                if (stillSwiping) return;

                stillSwiping = true;
                this.Invoke(() => { stillSwiping = false; }, 0.6f);

                StopTopCard();
                StopBottomCard();
                currentDeck.SwipeRight();
                PlayTopCard();
                StopBottomCard();
            }
        }

        void OnTap(GestureRecognizer gesture)
        {
            if (gesture.State == GestureRecognizerState.Ended)
            {
                RaycastHit hit;
                // Casts a ray from the tap position through the game camera.
                if (Physics.Raycast(gameCamera.ScreenPointToRay(new Vector3(gesture.FocusX, gesture.FocusY)), out hit))
                {
                    // Only a hit on a card model flips a card, and only when that card is the
                    // current deck's top card.
                    if (hit.transform.gameObject.GetComponent<CardModel>() != null)
                    {
                        CardFlip cardFlip = hit.transform.gameObject.GetComponentInParent<CardFlip>();
                        if (!currentDeck.IsCardOnTop(cardFlip.gameObject)) return;
                        cardFlip.Flip();
                    }
                }
            }
        }

        void StopBottomCard()
        {
            // Returns early when there is no current deck or it has no top card.
            if (!currentDeck || !currentDeck.TopCard()) return;
            currentDeck.BottomCard().StopVideo();
        }

        void StopTopCard()
        {
            if (!currentDeck || !currentDeck.TopCard()) return;
            currentDeck.TopCard().StopVideo();
        }

        void PlayTopCard()
        {
            // An empty deck, as after a hide while the delayed call was pending, plays nothing.
            if (!currentDeck || !currentDeck.TopCard()) return;
            currentDeck.TopCard().PlayVideo();
        }

        public void OnTutorial(NavMethod method)
        {
            // Ignores the navigation it receives and always hides this screen forward.
            OnNavigation(NavMethod.Hide);
        }

        /// <summary>
        /// Shows or hides the brand tabs, their underline and its background together.
        /// </summary>
        public void ToggleBrandButtons(bool showIN)
        {
            selectedUnderline.gameObject.SetActive(showIN);
            selectedUnderlineBackground.SetActive(showIN);
            solnoNorBtn.gameObject.SetActive(showIN);
            jagBtn.gameObject.SetActive(showIN);
        }

        private bool IsAnyCardZoomedTowardsCamera()
        {
            bool isZoomedTowardsCamera = false;

            // Checks every CardFlip under the current deck and stops at the first one that is
            // moved toward the camera.
            CardFlip[] cards = currentDeck.GetComponentsInChildren<CardFlip>();

            foreach(CardFlip card in cards)
            {
                if(card.isMovedTowardsCamera)
                {
                    isZoomedTowardsCamera = true;
                    break;
                }
            }

            return isZoomedTowardsCamera;
        }
    }
}
