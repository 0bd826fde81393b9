/*
 * Shows a terms screen that slides in from the right when "Terms" or "All" raises Show and slides
 * off on Hide. Its three link buttons open external pages without leaving the screen, and back or
 * the Android back key hides it.
 */
using Dorromex;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using EasyMobile;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
    public class TermsUI : Menu
    {
        public Button backBtn;
        public Button valvoRiaBtn;
        public Button solnoNorBtn;
        public Button jaguarBtn;

        AndroidBackButton androidBackBtn;

        public override void Awake()
        {
            base.Awake();

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            EventManager.StartListening<NavMethod>("Terms", OnNavigation);
            EventManager.StartListening<NavMethod>("All",OnNavigation);

            screenName = null;
        }

        /// <summary>
        /// There is no on-screen flag here, so every Hide, including one raised through "All",
        /// slides the panel off and removes the listeners.
        /// </summary>
        public void OnNavigation(NavMethod method)
        {
            switch (method)
            {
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

        /// <summary>
        /// Each subscription goes through AddListenerOnce, and RemoveListeners drops each one with
        /// the plain UnityEvent call.
        /// </summary>
        public void AddListeners()
        {
            backBtn.onClick.AddListenerOnce(OnBack);
            valvoRiaBtn.onClick.AddListenerOnce(OnValvoRia);
            solnoNorBtn.onClick.AddListenerOnce(OnSolnoNor);
            jaguarBtn.onClick.AddListenerOnce(OnJaguar);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
        }

        public void RemoveListeners()
        {
            backBtn.onClick.RemoveListener(OnBack);
            valvoRiaBtn.onClick.RemoveListener(OnValvoRia);
            solnoNorBtn.onClick.RemoveListener(OnSolnoNor);
            jaguarBtn.onClick.RemoveListener(OnJaguar);
            androidBackBtn.pressed.RemoveListener(OnBack);
        }

        /// <summary>
        /// Each link handler only opens an external page through Application.OpenURL, and the
        /// screen stays shown.
        /// </summary>
        void OnValvoRia()
        {
            Application.OpenURL("https://www.fitness-partner.example/files/terms-and-conditions.pdf");
        }

        void OnSolnoNor()
        {
            Application.OpenURL("https://shop.brand-two.example/uk/");
        }

        void OnJaguar()
        {
            Application.OpenURL("https://shop.brand-one.example/uk/");
        }

        /// <summary>
        /// Plays the swish sound and hides; it is the target of both the back button and the
        /// Android back key.
        /// </summary>
        void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
        }
    }
}
