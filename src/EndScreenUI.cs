/*
 * Result screen shown after a game ends. On show, OnNavigation attaches handlers and SetupUI reads
 * ZenroLioGame.lastGameSummary to pick the won or lost video and label, show the claim-pack offer
 * when the user flags allow it, and lay out the score for leaderboard games. Play again restarts
 * the mode named in the summary, the brand buttons swap PlayerModel.brand first, and back or an
 * unknown mode returns to BrandSelect. On hide, RemoveListeners detaches handlers and stops and
 * deactivates both videos, and on iPhone X the two methods toggle a child Mask off and on.
 */
using EasyMobile;
using Dorromex.Messaging;
using Dorromex.Services;
using strange.extensions.events.impl;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dorromex.ExtensionMethods;
using UnityEngine.Video;

namespace ZenroLio
{
    /// <summary>
    /// Result screen built from ZenroLioGame.lastGameSummary each time it is shown, so the summary
    /// must be set before navigating here.
    /// </summary>
    public class EndScreenUI : Menu
    {
        public Button backBtn;
        private Dorromex.Mobile.AndroidBackButton androidBackBtn;

        public GameObject wonLabel;
        public GameObject lostLabel;

        public GameObject scoreTextContainer;
        public RectTransform buttonsContainer;

        public TextMeshProUGUI scoreText;

        public VideoPlayer wonVideoPlayer;

        public VideoPlayer lostVideoPlayer;

        public GameObject claimPackContainer;

        public PulseButton playAgainBtn;
        public Button shareBtn;
        public PulseButton playJaguarBtn;
        public PulseButton playSolnoNorBtn;
        public Button claimPackBtn;

        public RectTransform backgroundRect;

        private Vector3 scrollContentPos;

        public override void Awake()
        {
            androidBackBtn = gameObject.AddComponent<Dorromex.Mobile.AndroidBackButton>();

            base.Awake();

            EventManager.StartListening<NavMethod>("EndScreen", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            this.screenName = "EndScreen";
        }

        void Start()
        {
            // On iPhone X the background's top edge is pushed up by 110 units, so an offsetMax.y
            // of 0 becomes 110; Start runs a single time, so the shift does not stack across
            // shows.
            if (SafeZoneController.isIPhoneX)
            {
                backgroundRect.offsetMax = new Vector2(backgroundRect.offsetMax.x, backgroundRect.offsetMax.y + 110);
            }
        }

        private void SetupUI()
        {
            var winner = ZenroLioGame.lastGameSummary.winner;

            // Winner index 0 gets the won video and label; every other value, not only 1, gets the
            // lost pair. Each branch deactivates the unused video so only one plays.
            if (winner == 0)
            {
                wonVideoPlayer.gameObject.SetActive(true);
                wonVideoPlayer.Play();

                wonLabel.SetActive(true);
                lostLabel.SetActive(false);

                lostVideoPlayer.gameObject.SetActive(false);
            }
            else
            {
                lostVideoPlayer.gameObject.SetActive(true);
                lostVideoPlayer.Play();

                wonLabel.SetActive(false);
                lostLabel.SetActive(true);

                wonVideoPlayer.gameObject.SetActive(false);
            }

            // All three flags must hold: over21 is 1, a pack is available and none has been
            // claimed; any other value, such as claimedPack 1, hides the offer.
            if (PlayerModel.userDetails.over21 == 1 && PlayerModel.userDetails.claimPackAvailable == 1 && PlayerModel.userDetails.claimedPack == 0)
            {
                claimPackContainer.SetActive(true);
            }
            else
            {
                claimPackContainer.SetActive(false);
            }

            PopulateScore();
        }

        public void OnNavigation(Dorromex.Messaging.NavMethod method)
        {
            switch (method)
            {
                case Dorromex.Messaging.NavMethod.Show:
                    PushOnFromRight();
                    break;
                case Dorromex.Messaging.NavMethod.Hide:
                    PushOffToLeft();
                    break;
                case Dorromex.Messaging.NavMethod.ShowOnBack:
                    PushOnFromLeft();
                    break;
                case Dorromex.Messaging.NavMethod.HideOnBack:
                    PushOffToRight();
                    break;
            }

            switch (method)
            {
                case Dorromex.Messaging.NavMethod.Show:
                case Dorromex.Messaging.NavMethod.ShowOnBack:
                    AddListeners();
                    // Listeners are attached before SetupUI, which fills the screen from
                    // lastGameSummary on every show, including a return via ShowOnBack.
                    SetupUI();
                    break;
                case Dorromex.Messaging.NavMethod.Hide:
                case Dorromex.Messaging.NavMethod.HideOnBack:
                    RemoveListeners();
                    break;
            }
        }

        public void AddListeners()
        {
            playAgainBtn.AddCallback(OnPlayAgain);
            shareBtn.onClick.AddListenerOnce(OnShare);
            playJaguarBtn.AddCallback(OnPlayOtherPack);
            playSolnoNorBtn.AddCallback(OnPlayOtherPack);
            claimPackBtn.onClick.AddListenerOnce(OnClaimPack);
            backBtn.onClick.AddListenerOnce(OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);

            if (SafeZoneController.isIPhoneX)
            {
                // GetComponentInChildren returns the first Mask found, which can be one on this
                // object itself; only that one is toggled, and RemoveListeners turns it back on.
                GetComponentInChildren<Mask>().enabled = false;
            }
        }

        public void RemoveListeners()
        {
            playAgainBtn.RemoveCallback();
            shareBtn.onClick.RemoveListener(OnShare);
            playJaguarBtn.RemoveCallback();
            playSolnoNorBtn.RemoveCallback();
            claimPackBtn.onClick.RemoveListener(OnClaimPack);
            backBtn.onClick.RemoveListener(OnBack);
            androidBackBtn.pressed.RemoveListener(OnBack);

            // Stopping and deactivating both players here means the next show starts them fresh
            // from SetupUI.
            wonVideoPlayer.Stop();
            lostVideoPlayer.Stop();

            wonVideoPlayer.gameObject.SetActive(false);
            lostVideoPlayer.gameObject.SetActive(false);

            if (SafeZoneController.isIPhoneX)
            {
                GetComponentInChildren<Mask>().enabled = true;
            }
        }

        private void PopulateScore()
        {            
            // Only the exact string "LeaderboardMode" shows the score, which is player1's score;
            // the button row then moves to y -372, 136 units lower than the -236 used when no
            // score is shown.
            if (ZenroLioGame.lastGameSummary.gameStateType == "LeaderboardMode")
            {
                scoreTextContainer.gameObject.SetActive(true);
                scoreText.text = ZenroLioGame.lastGameSummary.player1.score.ToString();
                buttonsContainer.anchoredPosition = new Vector2(buttonsContainer.anchoredPosition.x, -372f);
            }
            else
            {
                scoreTextContainer.gameObject.SetActive(false);
                buttonsContainer.anchoredPosition = new Vector2(buttonsContainer.anchoredPosition.x, -236f);
            }
        }

        private void OnPlayAgain()
        {
            // The mode is chosen by the summary's gameStateType string, so the match must be
            // exact; any other string, including null, falls to the default branch and acts like
            // back.
            switch (ZenroLioGame.lastGameSummary.gameStateType)
            {
                case "LeaderboardMode":
                    OnNavigation(NavMethod.Hide);
                    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
                    // ZenroLioGame is looked up on each press rather than cached.
                    GameObject.FindObjectOfType<ZenroLioGame>().PlayGame<LeaderboardMode>();                    
                    break;
                case "ClassicMode":
                    OnNavigation(NavMethod.Hide);
                    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
                    // Classic mode restarts straight away without showing the hand-size or burn
                    // screens again.
                    GameObject.FindObjectOfType<ZenroLioGame>().PlayGame<ClassicMode>();
                    break;
                case "MultiplayerMode":
                    // Multiplayer does not restart here. Instead the current game is cleared, the
                    // forced brand is returned, and the multiplayer main menu is shown with the
                    // backward transition.
                    MultiplayerModel.game = null;
                    PlayerModel.ReturnForcedBrand();
                    OnNavigation(NavMethod.HideOnBack);
                    EventManager.TriggerEvent<NavMethod>("MultiplayerMainMenu", NavMethod.ShowOnBack);
                    break;
                default:
                    OnBack();
                    break;
            }
        }

        public void OnShare()
        {
            // The username is URL encoded, so characters like spaces or '&' stay part of its value.
            string url = "https://www.cardshare.example/share.php?un=" + System.Uri.EscapeDataString(PlayerModel.userDetails.username);

            // Passes the URL and a fixed title string to EasyMobile's Sharing.ShareURL.
            Sharing.ShareURL(url, "Northwind Motors ZenroLio");
        }

        /// <summary>
        /// Both brand buttons call this, so either one toggles the brand rather than selecting a
        /// fixed one; for a multiplayer summary it changes the brand and then returns to the
        /// multiplayer menu.
        /// </summary>
        public void OnPlayOtherPack()
        {
            // Swaps between the two brands; any other brand value becomes JAGUAR. The swap
            // happens before OnPlayAgain so the new game uses the other pack.
            PlayerModel.brand = PlayerModel.brand == Brand.JAGUAR ? Brand.SOLNONOR : Brand.JAGUAR;
            OnPlayAgain();
        }

        private void OnClaimPack()
        {
            // This screen hides with the forward transition, which also stops the result videos,
            // before a claim intro is shown.
            OnNavigation(NavMethod.Hide);

            // sylezaOver == 1 sends the player to the general intro; any other value goes to the
            // Syleza-specific intro.
            if (PlayerModel.userDetails.sylezaOver == 1)
            {
                EventManager.TriggerEvent<NavMethod>("ClaimYourPackIntro", NavMethod.Show);
            }
            else
            {
                EventManager.TriggerEvent<NavMethod>("ClaimYourPackIntroSyleza", NavMethod.Show);
            }
        }

        private void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            // The forced brand is returned before going back to brand selection, as in the
            // multiplayer play-again path.
            PlayerModel.ReturnForcedBrand();
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("BrandSelect", NavMethod.ShowOnBack);    
        }
    }
}
