/*
 * Shows a contact-consent screen whose yes and no buttons each send a marketing flag and a contact
 * flag to the user service, then move on to the BrandSelect screen. Navigation arrives as
 * NavMethod events on the screen's own "CanContact" channel or the shared "All" channel.
 * OnNavigation slides the panel in or out and attaches or detaches the button handlers to match.
 * Both answers follow the same path: show the processing overlay, post the fields, hide the
 * overlay in either callback, then hide this screen and show BrandSelect.
 */
using Dorromex.ExtensionMethods;
using Dorromex.Mobile;
using Dorromex.Services;
using Dorromex.Messaging;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace ZenroLio
{
    public class CanContactUI: Menu {
        public Button yesBtn;
        public Button noBtn;
        public Button privacyPolicyBtn;

        /// <summary>
        /// Found by scene search in Start and used by both answer handlers. It stays null if no
        /// ZenroLioService exists in the scene.
        /// </summary>
        private ZenroLioService service;


        public override void Awake() {
            base.Awake();
            EventManager.StartListening<NavMethod>("CanContact", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            // Set after base.Awake, so this value replaces anything the base class assigns during
            // its own Awake.
            screenName = "CanContact";
        }


        void Start() {
            service = FindObjectOfType<ZenroLioService>();
        }


        public void OnNavigation(NavMethod method) {
            switch (method) {
                case NavMethod.Show:
                {
                    PushOnFromRight();
                    break;
                }
                case NavMethod.Hide:
                {
                    PushOffToLeft();
                    break;
                }
                case NavMethod.ShowOnBack:
                {
                    PushOnFromLeft();
                    break;
                }
                case NavMethod.HideOnBack:
                {
                    PushOffToRight();
                    break;
                }
            }
            // The second switch keeps the button handlers live only while the screen is shown.
            // Both show variants attach them and both hide variants detach them.
            switch (method) {
                case NavMethod.ShowOnBack:
                case NavMethod.Show:
                    AddListeners();
                    break;
                case NavMethod.HideOnBack:
                case NavMethod.Hide:
                    RemoveListeners();
                    break;
            }
        }


        public void AddListeners() {
            yesBtn.onClick.AddListenerOnce(OnYesBtn);
            noBtn.onClick.AddListenerOnce(OnNoBtn);
            privacyPolicyBtn.onClick.AddListenerOnce(OnPrivacyPolicy);
        }


        public void RemoveListeners() {
            yesBtn.onClick.RemoveListener(OnYesBtn);
            noBtn.onClick.RemoveListener(OnNoBtn);
            privacyPolicyBtn.onClick.RemoveListener(OnPrivacyPolicy);
        }


        void OnYesBtn() {
            // The processing overlay goes up before the request, and each callback below takes it
            // down again.
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
            // Only marketing differs between the answers: it is 1 here and 0 in OnNoBtn.
            // canContact is sent as 1 for both.
            Dictionary<string, string> postFields = new Dictionary<string, string> { 
                { "marketing", "1" },
                { "canContact", "1" }
            };
            service.EditUserDetails(
                postFields,
                delegate (UserResponseVO response) {
                    // The cached user is replaced with the server's copy, so later screens read
                    // the updated flags.
                    PlayerModel.userDetails = response.user;
				    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
				    ContinueToNextScreen();
			    },
			    delegate (ServiceRequest request) {
                    // On failure PlayerModel is left unchanged, but the flow still advances to
                    // BrandSelect. The choice is not sent again.
                    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                    ContinueToNextScreen();
                }
            );
        }


        void OnNoBtn() {
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
            Dictionary<string, string> postFields = new Dictionary<string, string> { 
                { "marketing", "0" },
                { "canContact", "1" }
            };
            service.EditUserDetails(
                postFields,
                delegate (UserResponseVO response) {
                    PlayerModel.userDetails = response.user;
				    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
				    ContinueToNextScreen();
			    },
			    delegate (ServiceRequest request) {
                    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                    ContinueToNextScreen();
                }
            );
        }


        void OnPrivacyPolicy() {
            // Hands a fixed privacy-policy address to the platform. This screen stays where it is.
            Application.OpenURL("https://www.carmaker.example/privacy-policy/index.html");
        }


        /// <summary>
        /// Hides through OnNavigation rather than PushOffToLeft alone, so the button handlers are
        /// also detached before BrandSelect slides in.
        /// </summary>
        void ContinueToNextScreen() {
                OnNavigation(NavMethod.Hide);

                EventManager.TriggerEvent<NavMethod>("BrandSelect", NavMethod.Show);
        }


    }
}
