/*
 * Runs an always-present overlay that fades in and out on "PersistedUI" and "All" events. Every
 * frame it shows the settings-button art that matches PlayerModel.brand. While shown, it polls the
 * server for multiplayer invites every INVITE_POLL_RATE seconds. CheckForInvites stores the newest
 * invite in MultiplayerModel.inviteGame and reveals a pulsing button. Tapping that button moves
 * the invite into MultiplayerModel.game and opens an accept/decline panel; accepting readies the
 * player, while declining or cancelling ends the game and clears MultiplayerModel.game. Polling
 * skips the server whenever MultiplayerModel.game is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorromex.Services;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using TMPro;
using DG.Tweening;

namespace ZenroLio
{
    public class PersistedUI : Menu
    {
        /// <summary>
        /// Seconds between invite polls. The same delay is used for retries while no user is logged
        /// in or a game is already active.
        /// </summary>
        public const float INVITE_POLL_RATE = 10f;

        public GameObject jaguarSettingsBtnElements;
        public GameObject solnoNorSettingsBtnElements;
        public Button settingsBtn;
        public Button multiplayerNotificationBtn;
        public Image multiplayerNotificationIcon;
        public GameObject multiplayerInviteContainer;
        public TextMeshProUGUI multiplayerInviteBody;
        public Button multiplayerYesBtn;
        public Button multiplayerNoBtn;

        public GameObject waitingForOpponent;
        public GameObject waitingSpinner;
        public Button waitingCancelBtn;

        private ZenroLioService service;
        private bool polling = false;


        /// <summary>
        /// The spinner turns about the z axis at -200 degrees per second. Scaling by Time.deltaTime
        /// keeps that speed independent of frame rate.
        /// </summary>
        private Vector3 spinnerDirection = new Vector3(0, 0, 1);
        private float spinnerSpeed = -200;


        public override void Awake()
        {
            base.Awake();

            EventManager.StartListening<NavMethod>("PersistedUI", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            // The invite button and both panels start hidden until a poll finds an invite.
            multiplayerNotificationBtn.gameObject.SetActive(false);

            multiplayerInviteContainer.SetActive(false);
            waitingForOpponent.SetActive(false);

           

            screenName = null;
        }

        private void Start()
        {
            service = FindObjectOfType<ZenroLioService>();
        }

        private void Update()
        {
            // Brands other than these two leave both sets of settings-button elements as they
            // were.
            switch(PlayerModel.brand)
            {
                case Brand.JAGUAR:
                    jaguarSettingsBtnElements.SetActive(true);
                    solnoNorSettingsBtnElements.SetActive(false);
                    break;
                case Brand.SOLNONOR:
                    jaguarSettingsBtnElements.SetActive(false);
                    solnoNorSettingsBtnElements.SetActive(true);
                    break;
            }

            if(waitingForOpponent.activeSelf)
            {
                waitingSpinner.transform.Rotate(spinnerDirection, spinnerSpeed * Time.deltaTime);
            }
        }

        /// <summary>
        /// Only Show and Hide are handled, so back-navigation events leave this overlay untouched.
        /// </summary>
        public void OnNavigation(NavMethod method)
        {
            switch (method)
            {
                case NavMethod.Show:
                    FadeIn();
                    AddListeners();
                    break;
                case NavMethod.Hide:
                    FadeOut();
                    RemoveListeners();
                    break;
            	
            }
        }

        public void AddListeners()
        {
            settingsBtn.onClick.AddListenerOnce(OnSettings);
            multiplayerNotificationBtn.onClick.AddListenerOnce(OnMultiplayerNotification);
            multiplayerYesBtn.onClick.AddListenerOnce(OnMultiplayerYes);
            multiplayerNoBtn.onClick.AddListenerOnce(OnMultiplayerNo);
            waitingCancelBtn.onClick.AddListenerOnce(OnWaitingCancel);

            // Each show starts the invite poll loop, which keeps rescheduling itself through
            // Invoke.
            CheckForInvites();
        }

        public void RemoveListeners()
        {
            settingsBtn.onClick.RemoveListener(OnSettings);
            multiplayerNotificationBtn.onClick.RemoveListener(OnMultiplayerNotification);
            multiplayerYesBtn.onClick.RemoveListener(OnMultiplayerYes);
            multiplayerNoBtn.onClick.RemoveListener(OnMultiplayerNo);
            waitingCancelBtn.onClick.RemoveListener(OnWaitingCancel);
        }

        private void OnSettings()
        {
            AudioManager.instance.PlaySfx("StB_VEH_Jaguar_F-Type_Door_Locking_Mech_V2");
            EventManager.TriggerEvent("Settings", NavMethod.Show);
        }

        /// <summary>
        /// Moving the invite into MultiplayerModel.game also pauses server polling, because
        /// CheckForInvites skips the request while a game is set.
        /// </summary>
        private void OnMultiplayerNotification()
        {
            AudioManager.instance.PlaySfx("dustyroom_multimedia_simple_select_blip");
            MultiplayerModel.game = MultiplayerModel.inviteGame;
            MultiplayerModel.inviteGame = null;

            multiplayerNotificationBtn.gameObject.SetActive(false);
            multiplayerInviteContainer.SetActive(true);

            waitingForOpponent.SetActive(false);
        }

        private void OnMultiplayerYes()
        {
            multiplayerInviteContainer.SetActive(false);
            waitingForOpponent.SetActive(true);

            // On success, "All" hides every screen. This overlay also listens to "All", so it
            // fades out and unwires its buttons before the countdown shows.
            service.SetReadyPlayer(MultiplayerModel.game.id, (response) => {
                waitingForOpponent.SetActive(false);
                EventManager.TriggerEvent("All", NavMethod.Hide);
                EventManager.TriggerEvent("MultiplayerInviteCountdown", NavMethod.Show);
            }, (e) => {
                waitingForOpponent.SetActive(false);
                // Clearing the active game lets invite polling resume, so the invite is offered
                // again to accept or decline.
                MultiplayerModel.game = null;
                EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", () => {

            	}));
            });
        }

        /// <summary>
        /// Re-fetches the current game once a second until its status is "game_over" or
        /// "in_progress". On game_over, it shows an expiry notice and then declines. On
        /// in_progress, it copies hand size and burn rule into GameState, hides all screens and
        /// starts MultiplayerMode. A failed request ends the loop.
        /// </summary>
        private void CheckGameReady()
        {
            if(MultiplayerModel.game == null)
            {
                return;
            }

            service.GetGameData(MultiplayerModel.game.id, (response) => {

                MultiplayerModel.game = response.game;

                if(MultiplayerModel.game.gameStatus == "game_over")
                {
                    waitingForOpponent.SetActive(false);

                    EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Multiplayer match invite expired", () => {
                        OnMultiplayerNo();
                    }));
                }
                else if (MultiplayerModel.game.gameStatus == "in_progress")
                {
                    GameState.startingHandSize = MultiplayerModel.game.gameData.handSize;
                    GameState.burnRule = MultiplayerModel.game.gameData.burnRule;

                    waitingForOpponent.SetActive(false);

                    EventManager.TriggerEvent("All", NavMethod.Hide);
                    FindObjectOfType<ZenroLioGame>().PlayGame<MultiplayerMode>();
                }
                else
                {
                    // Invoke finds the method by its string name, so renaming CheckGameReady would
                    // quietly stop this retry.
                    Invoke("CheckGameReady", 1);
                }

            }, (request) => {
                waitingForOpponent.SetActive(false);
                EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", () => {

                }));
            });
        }

        /// <summary>
        /// MultiplayerModel.game must be set on entry because its id is read. The EndGame result is
        /// ignored and the game is cleared immediately, so invite polling resumes on its next tick.
        /// </summary>
        private void OnMultiplayerNo()
        {
            multiplayerInviteContainer.SetActive(false);
            waitingForOpponent.SetActive(false);

            service.EndGame(MultiplayerModel.game.id, (response) => { }, (request) => { });


            MultiplayerModel.game = null;


        }

        private void CheckForInvites()
        {
            // Without a logged-in user, or while a game is active, no request is made and the
            // check is simply rescheduled.
            if(PlayerModel.userDetails == null || MultiplayerModel.game != null)
            {
                Invoke("CheckForInvites", INVITE_POLL_RATE);
            }
            else
            {
                service.GetGameInvites((response) => {
                    if (response.games.Count > 0)
                    {
                        // The alert sound plays only when neither the invite button nor the panel
                        // is already showing, so repeated polls that find the same invite stay
                        // silent.
                        if(!multiplayerNotificationBtn.gameObject.activeSelf && !multiplayerInviteContainer.activeSelf)
                        {
                            AudioManager.instance.PlaySfx("multimedia_pop_up_alert_tone_1");
                        }

                        // The last entry is treated as the newest invite; with three invites,
                        // games[2] is used. The username of users[0] is named as the inviter.
                        MultiplayerModel.inviteGame = response.games[response.games.Count - 1];
                        multiplayerInviteBody.text = MultiplayerModel.inviteGame.users[0].username;
                        multiplayerInviteBody.text += " has invited you to a match. Do you accept the challenge?";

                        multiplayerNotificationBtn.gameObject.SetActive(true);
                        multiplayerNotificationBtn.transform.localScale = Vector3.one;
                        PulseIcon();
                    }
                    else
                    {
                        MultiplayerModel.inviteGame = null;
                        multiplayerNotificationBtn.gameObject.SetActive(false);
                    }

                    // The next poll is scheduled only after a response or failure arrives, so one
                    // chain never has two requests in flight.
                    Invoke("CheckForInvites", INVITE_POLL_RATE);

                }, (r) => {
                    // A failed poll hides the invite button just as an empty result does, and
                    // keeps polling.
                    MultiplayerModel.inviteGame = null;
                    multiplayerNotificationBtn.gameObject.SetActive(false);

                    Invoke("CheckForInvites", INVITE_POLL_RATE);
                });
            }
        }

        /// <summary>
        /// Leaves the waiting state by ending the game on the server without waiting for the
        /// result, and clears the active game so polling resumes.
        /// </summary>
        private void OnWaitingCancel()
        {
            waitingForOpponent.SetActive(false);

            service.EndGame(MultiplayerModel.game.id, (response) => { }, (request) => { });

            MultiplayerModel.game = null;

        }

        /// <summary>
        /// Runs one pulse per call: the icon scales to 1.2 over 0.15 seconds, then back to 1 over
        /// another 0.15 seconds. Nothing happens if the invite button is hidden.
        /// </summary>
        private void PulseIcon()
        {
            if(!multiplayerNotificationBtn.gameObject.activeSelf)
            {
                return;
            }

            multiplayerNotificationIcon.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.15f).OnComplete(() => {
                multiplayerNotificationIcon.transform.DOScale(Vector3.one, 0.15f);
            });
        }
    }
}
