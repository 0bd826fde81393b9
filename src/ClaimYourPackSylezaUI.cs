/*
 * Collects a PIN across four inputs and checks it against fixed digits in OnSubmit; only a match
 * asks ZenroLioService to mark the Syleza pack as claimed. A mismatch shows the pinIncorrect
 * message and clears the inputs without sending any request. On success the returned user replaces
 * PlayerModel.userDetails and ClaimYourPackReceivedSyleza is shown. On failure a connection notice
 * appears and the screen stays put. Back always returns to ClaimYourPackIntroSyleza.
 */
using Dorromex.Mobile;
using Dorromex.Services;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace ZenroLio
{
    public class ClaimYourPackSylezaUI: Menu {
        public Button submitBtn;
        /// <summary>
        /// Holds one input per digit. Each input's whole text is compared, so every field must hold
        /// exactly its expected single character.
        /// </summary>
        public TMP_InputField pin1;
        public TMP_InputField pin2;
        public TMP_InputField pin3;
        public TMP_InputField pin4;
        /// <summary>
        /// The error message is hidden on each show and activated only by a wrong PIN.
        /// </summary>
        public GameObject pinIncorrect;
        private AndroidBackButton androidBackBtn;


        public override void Awake() {
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            base.Awake();
            EventManager.StartListening<NavMethod>("ClaimYourPackSyleza", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            screenName = null;
        }


        void SetupUI() {
            // Everything is reset on every show, including ShowOnBack, so an earlier wrong attempt
            // or partial entry does not carry over.
            pinIncorrect.SetActive(false);
            pin1.text = "";
            pin2.text = "";
            pin3.text = "";
            pin4.text = "";

            Dictionary<string, object> barOptions = new Dictionary<string, object> {
                { "isDualBrand", true },
                { "headerText", "CLAIM YOUR PACKS" },
                { "hideBottom", true },
                { "hideSettings", true }
            };

            BarsUI.instance.Show("ClaimYourPackSyleza", barOptions, OnBack);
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
            switch (method) {
                case NavMethod.ShowOnBack:
                case NavMethod.Show:
                    AddListeners();
                    SetupUI();
                    break;
                case NavMethod.HideOnBack:
                case NavMethod.Hide:
                    RemoveListeners();
                    break;
            }
        }


        public void AddListeners() {
            submitBtn.onClick.AddListenerOnce(OnSubmit);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
        }


        public void RemoveListeners() {
            BarsUI.instance.Hide();
            submitBtn.onClick.RemoveListener(OnSubmit);
            androidBackBtn.pressed.RemoveListener(OnBack);
        }


        void OnSubmit() {
            // A single mismatched field rejects the whole entry. Because the comparison is on
            // exact text, an empty field or one with extra characters also fails.
            if (pin1.text != "2" || pin2.text != "0" || pin3.text != "0" || pin4.text != "8") {
                pinIncorrect.SetActive(true);
                // The inputs are cleared, but pinIncorrect stays visible until the next SetupUI
                // hides it.
                pin1.text = "";
                pin2.text = "";
                pin3.text = "";
                pin4.text = "";
                return;
            }
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
            // The service is found by scene search on each submit. The request carries only the
            // callbacks, not the entered digits.
            FindObjectOfType<ZenroLioService>().SetPackClaimedSyleza(
                delegate (UserResponseVO response) {
                    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                    PlayerModel.userDetails = response.user;
                    // The screen is hidden only on success, after the model has been updated.
                    OnNavigation(NavMethod.Hide);
                    EventManager.TriggerEvent<NavMethod>("ClaimYourPackReceivedSyleza", NavMethod.Show); 
                },
                delegate (ServiceRequest request) {
                    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                    // After a failure the screen and its inputs stay as they were, so the user can
                    // submit again. The popup's callback does nothing.
                    EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", delegate {}));
                }
            );
        }


        void OnBack() {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.HideOnBack);
            // The back target is fixed rather than taken from Menu.previousScreen.
            EventManager.TriggerEvent<NavMethod>("ClaimYourPackIntroSyleza", NavMethod.ShowOnBack);
        }


    }
}
