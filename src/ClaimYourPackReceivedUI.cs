/*
 * A confirmation screen shown once the posted pack-claim address has been saved. The play button,
 * the Android back key and the bar's close control all call OnBack. OnBack plays a sound and
 * returns to whichever screen Menu.previousScreen names. Show attaches those handlers and sets up
 * the bar; hide detaches them and hides the bar.
 */
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace ZenroLio
{
    public class ClaimYourPackReceivedUI: Menu {
        public Button playBtn;
        private AndroidBackButton androidBackBtn;


        public override void Awake() {
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            base.Awake();
            EventManager.StartListening<NavMethod>("ClaimYourPackReceived", OnNavigation);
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

            // OnBack goes in the fourth, close, slot with null for back, which is the reverse of
            // the intro screens. The bar's close control is what triggers the return.
            BarsUI.instance.Show("ClaimYourPackReceived", barOptions, null, OnBack);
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
            // The play button is also wired to OnBack, so where it leads depends on
            // Menu.previousScreen rather than on a fixed screen.
            playBtn.onClick.AddListenerOnce(OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
        }


        public void RemoveListeners() {
            BarsUI.instance.Hide();
            playBtn.onClick.RemoveListener(OnBack);
            androidBackBtn.pressed.RemoveListener(OnBack);
        }


        void OnBack() {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            // HideOnBack slides the panel off to the right, matching the ShowOnBack sent to the
            // previous screen.
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>(Menu.previousScreen, NavMethod.ShowOnBack);
        }


    }
}
