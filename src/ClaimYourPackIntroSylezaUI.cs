/*
 * Offers two pack-claim routes. The pin button opens the ClaimYourPackSyleza entry screen and the
 * post button opens the ClaimYourPack address form. Showing the screen attaches the handlers and
 * sets up the shared top bar with this screen's back callback; hiding detaches them and hides the
 * bar. Back, from either the bar or the Android back key, plays a sound and returns to whichever
 * screen Menu.previousScreen names.
 */
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ZenroLio
{
    public class ClaimYourPackIntroSylezaUI: Menu {
        public Button pinBtn;
        public Button postBtn;
        /// <summary>
        /// Added as a component at runtime in Awake. Its pressed event delivers hardware back-key
        /// presses to OnBack while the screen is shown.
        /// </summary>
        private AndroidBackButton androidBackBtn;


        public override void Awake() {
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            base.Awake();
            EventManager.StartListening<NavMethod>("ClaimYourPackIntroSyleza", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            // screenName is null here, unlike in CanContactUI, which sets a name.
            screenName = null;
        }


        void SetupUI() {
            // A dual-brand header titled CLAIM YOUR PACKS, with the bottom bar and settings
            // hidden. OnBack is passed so the bar's back control and the hardware key share one
            // handler.
            Dictionary<string, object> barOptions = new Dictionary<string, object> {
                { "isDualBrand", true },
                { "headerText", "CLAIM YOUR PACKS" },
                { "hideBottom", true },
                { "hideSettings", true }
            };

            BarsUI.instance.Show("ClaimYourPackIntroSyleza", barOptions, OnBack);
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
            // Both show variants attach the handlers and rebuild the bar; this is needed because
            // RemoveListeners hid the bar when the screen was last left.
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
            pinBtn.onClick.AddListenerOnce(OnPin);
            postBtn.onClick.AddListenerOnce(OnPost);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
        }


        public void RemoveListeners() {
            // Hiding the bar here clears it whenever the screen is left, in either direction,
            // before the next screen sets up its own bar.
            BarsUI.instance.Hide();
            pinBtn.onClick.RemoveListener(OnPin);
            postBtn.onClick.RemoveListener(OnPost);
            androidBackBtn.pressed.RemoveListener(OnBack);
        }


        void OnPin() {
            // Hide, not HideOnBack, slides this panel off to the left, which pairs with the next
            // screen sliding in from the right.
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("ClaimYourPackSyleza", NavMethod.Show);
        }


        void OnPost() {
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("ClaimYourPack", NavMethod.Show);
        }


        void OnBack() {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.HideOnBack);
            // Menu.previousScreen is a static member read at the moment back is pressed. The
            // return target therefore depends on navigation recorded outside this class.
            EventManager.TriggerEvent<NavMethod>(Menu.previousScreen, NavMethod.ShowOnBack);
        }


    }
}
