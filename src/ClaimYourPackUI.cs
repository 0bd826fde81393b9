/*
 * An address form for claiming a pack by post. On show it resets scrolling, sets up the top bar,
 * clears the five address fields and fills them from PlayerModel.userDetails. Submit validates
 * every field, then posts the address with a contactType of claimpack through
 * ZenroLioService.EditUserDetails. It stores the returned user and moves on to
 * ClaimYourPackReceived; a failed request shows a connection notice and leaves the form untouched.
 * Back goes to one of two intro screens chosen by sylezaOver, while the bar's close control
 * returns to Menu.previousScreen.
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
    /// <summary>
    /// Unity keeps a RegistrationFormValidation component on the same object as this one. This
    /// class never calls it directly.
    /// </summary>
    [RequireComponent(typeof(RegistrationFormValidation))]
    public class ClaimYourPackUI: Menu {
        public Button submitBtn;
        private AndroidBackButton androidBackBtn;
        public ScrollRect scrollRect;
        private Vector3 scrollContentPos;
        public RegistrationFieldUI address1;
        public RegistrationFieldUI address2;
        public RegistrationFieldUI address3;
        public RegistrationFieldUI town;
        public RegistrationFieldUI postcode;
        public Button privacyPolicyBtn;


        public override void Awake() {
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            // scrollRect must be assigned in the inspector, because its content is read here
            // during Awake.
            scrollContentPos = scrollRect.content.position;
            scrollContentPos.y = 0f;

            base.Awake();
            EventManager.StartListening<NavMethod>("ClaimYourPack", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            screenName = null;
        }


        void SetupUI() {
            // The scroll content is returned to its local origin on every show, so a scroll offset
            // from an earlier visit does not persist.
            scrollRect.content.localPosition = Vector3.zero;

            Dictionary<string, object> barOptions = new Dictionary<string, object> {
                { "isDualBrand", true },
                { "headerText", "CLAIM YOUR PACKS" },
                { "hideBottom", true },
                { "hideSettings", true }
            };

            // Both callbacks are passed: OnBack for the bar's back control and OnClose for its
            // close control. They lead to different screens.
            BarsUI.instance.Show("ClaimYourPack", barOptions, OnBack, OnClose);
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
                    // Clear runs before Populate, so each show starts from cleared fields and then
                    // takes the stored address. Unsubmitted edits are discarded, including on
                    // ShowOnBack.
                    Clear();
                    Populate();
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
            privacyPolicyBtn.onClick.AddListenerOnce(OnPrivacyPolicy);
        }


        public void RemoveListeners() {
            BarsUI.instance.Hide();
            submitBtn.onClick.RemoveListener(OnSubmit);
            androidBackBtn.pressed.RemoveListener(OnBack);
            privacyPolicyBtn.onClick.RemoveListener(OnPrivacyPolicy);
        }


        public void Clear() {
            address1.Clear();
            address2.Clear();
            address3.Clear();
            town.Clear();
            postcode.Clear();
        }


        /// <summary>
        /// Reads PlayerModel.userDetails directly, so the user details must be loaded before this
        /// screen is first shown.
        /// </summary>
        public void Populate() {
            address1.inputField.text = PlayerModel.userDetails.address1;
            address2.inputField.text = PlayerModel.userDetails.address2;
            address3.inputField.text = PlayerModel.userDetails.address3;
            town.inputField.text = PlayerModel.userDetails.town;
            postcode.inputField.text = PlayerModel.userDetails.postcode;
        }


        /// <summary>
        /// Uses the same field mapping as Populate, but reads from the UserVO passed in instead of
        /// the stored model.
        /// </summary>
        public void PopulateForm(UserVO user) {
            address1.inputField.text = user.address1;
            address2.inputField.text = user.address2;
            address3.inputField.text = user.address3;
            town.inputField.text = user.town;
            postcode.inputField.text = user.postcode;
        }


        /// <summary>
        /// Works in the reverse direction: copies the five input texts into the given user,
        /// overwriting its address properties.
        /// </summary>
        public void PopulateUser(UserVO user) {
            user.address1 = address1.inputField.text;
            user.address2 = address2.inputField.text;
            user.address3 = address3.inputField.text;
            user.town = town.inputField.text;
            user.postcode = postcode.inputField.text;
        }


        void OnSubmit() {
            // Every field is validated before any result is checked, so all invalid fields are
            // flagged at once rather than only the first. Only address3 passes true.
            address1.Validate(false);
            address2.Validate(false);
            address3.Validate(true);
            town.Validate(false);
            postcode.Validate(false);

            // Any invalid field ends the submit with no request and no processing overlay.
            if (!address1.isValid || !address2.isValid || !address3.isValid || !town.isValid || !postcode.isValid) {
                return;
            }

            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
            string address1Text = this.address1.inputField.text;
            string address2Text = this.address2.inputField.text;
            string address3Text = this.address3.inputField.text;
            string townText = this.town.inputField.text;
            string postcodeText = this.postcode.inputField.text;
            // contactType is fixed at claimpack. The other five values are the raw input texts.
            Dictionary<string, string> postFields = new Dictionary<string, string> { 
                { "address1", address1Text },
                { "address2", address2Text },
                { "address3", address3Text },
                { "town", townText },
                { "postcode", postcodeText },
                { "contactType", "claimpack" }
            };
            FindObjectOfType<ZenroLioService>().EditUserDetails(
                postFields,
                delegate (UserResponseVO response) {
                    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                    // The model is updated before moving on, so ClaimYourPackReceived and later
                    // visits to this form see the saved address.
                    PlayerModel.userDetails = response.user;
                    OnSubmitComplete();
                },
                delegate (ServiceRequest request) {
                    EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                    // The form stays visible with its entries, so the user can resubmit.
                    EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", delegate {}));
                }
            );
        }


        void OnSubmitComplete() {
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("ClaimYourPackReceived", NavMethod.Show);
        }


        void OnBack() {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.HideOnBack);
            // A sylezaOver value of 1 routes to the general intro. Any other value, including 0,
            // goes to the Syleza intro.
            if (PlayerModel.userDetails.sylezaOver == 1) {
                EventManager.TriggerEvent<NavMethod>("ClaimYourPackIntro", NavMethod.ShowOnBack);
            }
            else {
                EventManager.TriggerEvent<NavMethod>("ClaimYourPackIntroSyleza", NavMethod.ShowOnBack);
            }
        }


        /// <summary>
        /// Uses the same sound and right-sliding hide as OnBack, but returns to Menu.previousScreen
        /// instead of an intro screen.
        /// </summary>
        void OnClose() {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>(Menu.previousScreen, NavMethod.ShowOnBack);
        }


        void OnPrivacyPolicy() {
            // Hands a fixed privacy-policy address to the platform; the form and its entries are
            // left as they are.
            Application.OpenURL("https://www.carmaker.example/privacy-policy/index.html");
        }


    }
}
