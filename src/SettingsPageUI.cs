/*
 * Drives the settings page: navigation events named "SettingsPageUI" or "All" slide it in or out,
 * attaching button listeners on every show and removing them on every hide. From here the player
 * can go back to the "Settings" menu, open the notifications or account-details menus, and switch
 * sound effects, which is stored in PlayerPrefs. The account-details button is usable only when
 * userDetails reports over21 == 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dorromex;
using Dorromex.Transitions;
using Dorromex.Messaging;
using Dorromex.Controllers;
using Dorromex.Services;
using Dorromex.ExtensionMethods;
using ZenroLio;
using Dorromex.Mobile;

namespace ZenroLio{
    public class SettingsPageUI : Menu {

        public Button backBtn;
        AndroidBackButton androidBackBtn;

        public Button editAccountDetailsBtn;
        public GameObject editAccountDetailsOverlay;

        public Button notificationsBtn;
         public Button sfxBtn;

        //
        // Unity methods
        //
        public override void Awake(){
            base.Awake();

        androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            EventManager.StartListening<NavMethod>("SettingsPageUI", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            screenName = "SettingsPageUI";
        }

        private void Start() 
        {
            // This runs once, so the toggle reflects AudioManager's setting at startup; later
            // changes go through OnSFX.
            sfxBtn.GetComponentInChildren<ToggleUI>().SetToggled(AudioManager.instance.playSfx);
        }

        //
        // Public methods
        //

        public void AddListeners(){
            backBtn.onClick.AddListenerOnce(OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
            notificationsBtn.onClick.AddListenerOnce(OnNotifications);            
            sfxBtn.onClick.AddListenerOnce(OnSFX);

            // Checked on each show, so a change to userDetails between visits is picked up. A null
            // userDetails counts as not allowed, which leaves the button disabled, covered by the
            // overlay and without a listener.
            if(PlayerModel.userDetails != null && PlayerModel.userDetails.over21 == 1){
                editAccountDetailsBtn.interactable = true;
                editAccountDetailsOverlay.SetActive(false);
                editAccountDetailsBtn.onClick.AddListenerOnce(OnEditAccountDetails);
            } else{
                editAccountDetailsBtn.interactable = false;
                editAccountDetailsOverlay.SetActive(true);
            }
        }
        
        public void RemoveListeners(){
            backBtn.onClick.RemoveListener(OnBack);
            androidBackBtn.pressed.RemoveListener(OnBack);
            editAccountDetailsBtn.onClick.RemoveListener(OnEditAccountDetails);
            
            if(PlayerModel.userDetails != null && PlayerModel.userDetails.over21 == 1){
                editAccountDetailsBtn.onClick.RemoveListener(OnEditAccountDetails);
            }
            
            notificationsBtn.onClick.RemoveListener(OnNotifications);
            sfxBtn.onClick.RemoveListener(OnSFX);
        }

        public void OnNavigation(NavMethod method){
            switch(method){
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

        private void OnBack(){
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.HideOnBack);
            // Back leaves with HideOnBack but opens "Settings" with a plain Show, so that menu
            // makes its forward entrance.
            EventManager.TriggerEvent<NavMethod>("Settings", NavMethod.Show);
        }

        private void OnEditAccountDetails(){
            // Forward moves use Hide, so this page slides out to the left while the target menu
            // handles its own Show.
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("EditDetails", NavMethod.Show);
        }

        private void OnNotifications(){
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("EditNotifications", NavMethod.Show);
        }
        
        
         private void OnSFX()
        {
            ToggleUI t = sfxBtn.GetComponentInChildren<ToggleUI>();
            // The toggle's visible state decides the new value: when it is on, 0 is written to the
            // pref, and when it is off, 1 is written. Each branch calls
            // AudioManager.UpdateSfxToggle after the write.
            if (t.on)
            {
                t.SetToggled(false);
                PlayerPrefs.SetInt("ttjlr_sfx_on", 0);
                AudioManager.instance.UpdateSfxToggle();
            }
            else
            {
                t.SetToggled(true);
                PlayerPrefs.SetInt("ttjlr_sfx_on", 1);
                AudioManager.instance.UpdateSfxToggle();
            }
        }

    }
}
