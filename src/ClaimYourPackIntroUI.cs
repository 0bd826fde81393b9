/*
 * An intro screen with a single continue button that leads to the ClaimYourPack address form. It
 * follows the same pattern as the other claim screens. Show slides the panel in, attaches the
 * continue and Android back handlers and sets up the top bar. Hide detaches them and hides the
 * bar. Back returns to the screen named by Menu.previousScreen.
 */
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ZenroLio
{
    public class ClaimYourPackIntroUI: Menu {
        public Button continueBtn;
        private AndroidBackButton androidBackBtn;


        public override void Awake() {
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            base.Awake();
            EventManager.StartListening<NavMethod>("ClaimYourPackIntro", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            screenName = null;
        }


        void SetupUI() {
            // Unlike the Syleza intro, this sets no hideSettings option, so the bar's settings
            // control follows BarsUI's default.
            Dictionary<string, object> barOptions = new Dictionary<string, object> {
                { "isDualBrand", true },
                { "headerText", "CLAIM YOUR PACKS" },
                { "hideBottom", true },
            };

            // OnBack is the bar's back callback. No close callback is passed.
            BarsUI.instance.Show("ClaimYourPackIntro", barOptions, OnBack);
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
            // Both show variants, including a return via back, rebuild the bar, because
            // RemoveListeners hid it when the screen was left.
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
            continueBtn.onClick.AddListenerOnce(OnContinue);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
        }


        public void RemoveListeners() {
            BarsUI.instance.Hide();
            continueBtn.onClick.RemoveListener(OnContinue);
            androidBackBtn.pressed.RemoveListener(OnBack);
        }


        void OnContinue() {
            // Hides this panel with the forward animation first, then asks ClaimYourPack to slide
            // in from the right.
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("ClaimYourPack", NavMethod.Show);
        }


        void OnBack() {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            // HideOnBack slides this panel off to the right. It pairs with ShowOnBack on the
            // previous screen, which slides in from the left.
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>(Menu.previousScreen, NavMethod.ShowOnBack);
        }


    }
}
