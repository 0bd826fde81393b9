/*
 * Asks for an opponent's username and creates an invited game for it. Send validates the field and
 * shows the Processing overlay while the service creates the game. It then stores the reply in
 * MultiplayerModel.game and moves on to the hand-size screen; back returns to the multiplayer main
 * menu. Listeners exist only while the screen is shown, and the field is cleared on each show.
 */
using UnityEngine;
using Dorromex.ExtensionMethods;
using Dorromex.Services;
using Dorromex.Messaging;
using Dorromex.Mobile;

namespace ZenroLio
{
    public class MultiplayerInvitePlayerUI : Menu
    {
        public UnityEngine.UI.Button backBtn;
        public RegistrationFieldUI username;
        public UnityEngine.UI.Button sendBtn;

        AndroidBackButton androidBackBtn;

        ZenroLioService service;

        public override void Awake()
        {
            base.Awake();

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            // Besides its own event name, the screen also reacts to NavMethod events sent to
            // "All".
            EventManager.StartListening<NavMethod>("MultiplayerInvitePlayer", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "MultiplayerInvitePlayer";
        }

        void Start()
        {
            service = FindObjectOfType<ZenroLioService>();
        }

        void Update()
        {

        }

        public void AddListeners()
        {
            // Cleared on every show, including a return by back, so an earlier name never carries
            // over.
            username.Clear();
            backBtn.onClick.AddListenerOnce(OnBackBtn);
            androidBackBtn.pressed.AddListenerOnce(OnBackBtn);
            sendBtn.onClick.AddListenerOnce(OnSendBtn);
        }

        public void RemoveListeners()
        {
            backBtn.onClick.RemoveListener(OnBackBtn);
            androidBackBtn.pressed.RemoveListener(OnBackBtn);
            sendBtn.onClick.RemoveListener(OnSendBtn);
        }

        public void OnNavigation(NavMethod method)
        {
            // Forward moves push in from the right and out to the left, back moves the reverse;
            // the second switch ties listeners to visibility.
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

        void OnBackBtn()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnBack();
        }

        void OnBack()
        {
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("MultiplayerMainMenu", NavMethod.ShowOnBack);
        }

        void OnSendBtn()
        {
            // Validate must run before isValid is read; an invalid name stops here and no request
            // is sent.
            username.Validate();
            if (!username.isValid)
            {
                return;
            }

            // The overlay is hidden first in both callbacks, so it does not stay up after the
            // request ends.
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
            service.CreateGame(username.inputField.text, delegate (MPGameResponseVO response)
            {
                EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                // The created game is kept in MultiplayerModel.game for the hand-size, burn-rule
                // and countdown screens that follow.
                MultiplayerModel.game = response.game;
                OnNavigation(NavMethod.Hide);
                EventManager.TriggerEvent<NavMethod>("MultiplayerModeHowManyCardsUI", NavMethod.Show);
            }, delegate (ServiceRequest r)
            {
                EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                // Error code "1" keeps the player here and clears the field for another try; any
                // other failure sends them back to the main menu.
                if (r.errorCode == "1")
                {
                    EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unknown user with that username. Please try again", delegate ()
                    {
                        username.Clear();
                    }));
                }
                else
                {
                    EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", delegate ()
                    {
                        OnBack();
                    }));
                }
            });
        }

        void OnPasteBtn()
        {
            // Replaces the field's text with the system clipboard contents.
            username.inputField.text = GUIUtility.systemCopyBuffer;
        }
    }
}
