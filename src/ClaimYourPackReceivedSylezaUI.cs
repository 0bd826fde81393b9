/*
 * A confirmation screen shown after a successful Syleza pack claim. Showing it sets a local
 * PlayerPrefs flag, attaches the Android back key to OnClose and shows the top bar with only a
 * close callback. Closing plays a sound, hides the screen with the forward animation and opens
 * BrandSelect rather than returning to an earlier screen.
 */
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ZenroLio
{
    public class ClaimYourPackReceivedSylezaUI: Menu {
        private AndroidBackButton androidBackBtn;


        public override void Awake() {
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            base.Awake();
            EventManager.StartListening<NavMethod>("ClaimYourPackReceivedSyleza", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            screenName = null;
        }


        void SetupUI() {
            Dictionary<string, object> barOptions = new Dictionary<string, object> {
                { "isDualBrand", true },
                { "headerText", "CONGRATULATIONS" },
                { "hideBottom", true },
                { "hideSettings", true }
            };

            // Passes null for the back callback and OnClose as the fourth argument. The bar's only
            // callback therefore leads forward to BrandSelect.
            BarsUI.instance.Show("ClaimYourPackReceivedSyleza", barOptions, null, OnClose);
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
            androidBackBtn.pressed.AddListenerOnce(OnClose);
            // Writes 1 under a fixed PlayerPrefs key on every show, including a ShowOnBack.
            // Nothing in this class reads the key or clears it.
            PlayerPrefs.SetInt("ttjlr2019cypgw", 1);
        }


        public void RemoveListeners() {
            BarsUI.instance.Hide();
            androidBackBtn.pressed.RemoveListener(OnClose);
        }


        void OnClose() {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            // Hide, not HideOnBack, so the panel leaves to the left as a forward move even though
            // the back key triggers it.
            OnNavigation(NavMethod.Hide);
            // The target is fixed and ignores Menu.previousScreen, so the back key cannot lead
            // back into the claim screens.
            EventManager.TriggerEvent<NavMethod>("BrandSelect", NavMethod.Show);
        }


    }
}
