/*
 * Shows an information panel that slides in from the right on a Show event named "Information" or
 * "All" and slides back out to the right on Hide. While it is shown, three buttons open external
 * web pages through Application.OpenURL, and the on-screen back button or the Android back key
 * hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dorromex.Messaging;
using Dorromex.Mobile;
using Dorromex.ExtensionMethods;

namespace ZenroLio{
    public class InfoUI : Menu {
        public Button backBtn;
        public Button jaguarBtn;
        public Button solnoNorBtn;
        public Button zenroLioBtn;

        AndroidBackButton androidBackBtn;

        public override void Awake(){
            base.Awake();

         androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            EventManager.StartListening<NavMethod>("Information", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = null;
        }

         public void OnNavigation(NavMethod method){
            // Only Show and Hide are handled, so ShowOnBack and HideOnBack broadcasts on "All"
            // leave this panel as it is.
            switch(method){
                case NavMethod.Show:
                    SlideInFromRight();
                    AddListeners();
                    break;
                case NavMethod.Hide:
                    SlideOffToRight();
                    RemoveListeners();
                    break;
            }
        }

        public void AddListeners(){
            backBtn.onClick.AddListenerOnce(OnBack);
            jaguarBtn.onClick.AddListenerOnce(OnJaguar);
            solnoNorBtn.onClick.AddListenerOnce(OnSolnoNor);
            zenroLioBtn.onClick.AddListenerOnce(OnZenroLio);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
        }

        public void RemoveListeners(){
            backBtn.onClick.RemoveListener(OnBack);
            jaguarBtn.onClick.RemoveListener(OnJaguar);
            solnoNorBtn.onClick.RemoveListener(OnSolnoNor);
            zenroLioBtn.onClick.RemoveListener(OnZenroLio);
            androidBackBtn.pressed.RemoveListener(OnBack);
        }

        /// <summary>
        /// Opening the page leaves the panel showing and its listeners attached.
        /// </summary>
        private void OnJaguar(){
            Application.OpenURL("https://www.carmaker-one.example/index.html");
        }

        private void OnSolnoNor(){
             Application.OpenURL("https://www.carmaker-two.example/index.html");
        }

        private void OnZenroLio(){
             Application.OpenURL("https://www.cardgame-publisher.example");
        }

        private void OnBack(){
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            // Unlike the other menus' back handlers, this one only hides itself and raises no
            // other menu's event.
            OnNavigation(NavMethod.Hide);
        }
    }
}
