/*
 * Password reset screen, where the user types a username and Send passes it to
 * ZenroLioService.UserRequestPasswordReset while the Processing screen is shown. The success
 * callback hides Processing and shows a notice whose close action moves on to Login. The failure
 * callback hides Processing and shows a connection notice, leaving this screen open. The input is
 * cleared each time the screen is shown, and back returns to Login with the backward transition.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dorromex.Messaging;
using Dorromex.Services;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
	public class ForgotPasswordUI : Menu
	{
        public TMP_InputField username;
        public Button backBtn;
        public Button sendBtn;
        private Dorromex.Mobile.AndroidBackButton androidBackBtn;

        private ZenroLioService service;

        public override void Awake()
        {
            base.Awake();

            androidBackBtn = gameObject.AddComponent<Dorromex.Mobile.AndroidBackButton>();

            // The service is found once in Awake and reused for every Send.
            service = GameObject.FindObjectOfType<ZenroLioService>();

            EventManager.StartListening<NavMethod>("ForgotPassword", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            this.screenName = "ForgotPassword";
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
                    this.AddListeners();
                    // Clearing on each show means a username typed before leaving is not kept when
                    // the screen returns.
                    this.Clear();
                    break;
                case Dorromex.Messaging.NavMethod.Hide:
                case Dorromex.Messaging.NavMethod.HideOnBack:
                    this.RemoveListeners();
                    break;
            }
        }

        public void AddListeners()
        {
            backBtn.onClick.AddListenerOnce(OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
            sendBtn.onClick.AddListenerOnce(OnSend);
        }

        public void RemoveListeners()
        {
            backBtn.onClick.RemoveListener(OnBack);
            androidBackBtn.pressed.RemoveListener(OnBack);
            sendBtn.onClick.RemoveListener(OnSend);
        }

        private void Clear()
        {
            username.text = string.Empty;
        }

        private void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("Login", NavMethod.ShowOnBack);
        }

        private void OnSend()
        {
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
            // The text is sent as typed, with no trimming or empty check in this method.
            service.UserRequestPasswordReset(username.text, (r) =>
            {
                EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Password reset request sent. Please check your email", () => {
                    // After a successful request the screen leaves only when the notice's action
                    // runs, using forward Hide and Login's Show rather than the back transitions.
                    OnNavigation(NavMethod.Hide);
                    EventManager.TriggerEvent<NavMethod>("Login", NavMethod.Show);
                }));
            }, (r) =>
            {
                // Every failure callback shows the same connection message, whatever r holds. The
                // screen stays, with its handlers and the typed username kept, so Send can be
                // pressed again.
                EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "An internet connection is required. Please check your connection to the internet and try again.", () => {
                    // The notice's action only sends another Processing Hide; it does not
                    // navigate.
                    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                }));
            });
        }
    }
}
