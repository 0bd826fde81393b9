/*
 * Shows the brand choice screen. On each show it opens the bars in dual-brand mode, wires the two
 * pulse buttons, sets PlayerModel.brand to SOLNONOR as the default, and schedules removal of the
 * intro one second later. Subscriptions are set up once through the static flag, and notifications
 * are fetched on this instance's first view. Pressing a button sets the matching brand, hides this
 * screen and shows Home.
 */
using System.Collections.Generic;
using Dorromex.ExtensionMethods;
using Dorromex.Messaging;
using Dorromex.Services;
using Dorromex.Web;
using Dorromex;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ZenroLio
{
    public class BrandSelectUI : Menu
    {
        public PulseButton jaguarBtn;
        public PulseButton solnoNorBtn;

        /// <summary>
        /// Static, so subscription setup happens once across all instances until something sets it
        /// back to true.
        /// </summary>
        public static bool shouldSetupSubscriptions = true;
        /// <summary>
        /// Per instance, unlike shouldSetupSubscriptions: notifications are fetched only on the
        /// first show of this object.
        /// </summary>
        private bool firstView = true;
        private bool introDestroyed;

        public override void Awake()
        {
            base.Awake();

            EventManager.StartListening<NavMethod>("BrandSelect", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "BrandSelect";
        }

        public void OnNavigation(NavMethod method)
        {
            switch(method)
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
            
            switch(method)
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
        

        public void AddListeners()
        {
            // Options passed to the bars for this screen, e.g. dual-brand mode with home disabled.
            var data = new Dictionary<string, object> {
                { "isDualBrand", true },
                { "showTT", true },
                { "homeDisabled", true},
                { "showSettings", true}
            };
            
            BarsUI.instance.Show("BrandSelect", data, null, null);
            jaguarBtn.AddCallback(OnJaguar);
            solnoNorBtn.AddCallback(OnSolnoNor);
            
            if(shouldSetupSubscriptions)
            {
                shouldSetupSubscriptions = false;
                FirebaseController.instance.SetupSubscriptions();
            }

            // SOLNONOR is the default brand until a button is pressed.
            PlayerModel.brand = Brand.SOLNONOR;

            if(firstView)
            {
                firstView = false;
                NotificationManager.instance.GetNotifications();
            }

            // Invoke calls the method by name after one second, so renaming DestroyIntro would
            // break this silently. Each show schedules another call, which the guard in
            // DestroyIntro absorbs.
            Invoke("DestroyIntro", 1f);
        }

        public void RemoveListeners()
        {
            BarsUI.instance.Hide();
            jaguarBtn.RemoveCallback();
            solnoNorBtn.RemoveCallback();
        }
        
        private void OnJaguar()
        {
            PlayerModel.brand = Brand.JAGUAR;

            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("Home", NavMethod.Show);
        }

        private void OnSolnoNor()
        {
            PlayerModel.brand = Brand.SOLNONOR;

            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("Home", NavMethod.Show);
        }

        private void DestroyIntro()
        {
            if(introDestroyed)
                return;
            
            introDestroyed = true;
            IntroUI introUI = FindObjectOfType<IntroUI>();

            // The intro object may no longer exist, so Destroy runs only when one is found.
            if(introUI != null)
                Destroy(introUI.gameObject);

            // Frees assets no longer referenced now that the intro is gone; the guard above means
            // this runs only once.
            Resources.UnloadUnusedAssets();
        }
    }
}
