/*
 * Shows a post-login screen that slides in and out on "PostLogin" and "All" events and offers a
 * call-to-action and a skip choice. The call-to-action moves forward to ClaimYourPackIntro, skip
 * moves forward to BrandSelect, and Android back returns to BrandSelect with the back animation.
 * The RequireComponent attribute makes Unity keep a RegistrationFormValidation component on the
 * same object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
    [RequireComponent(typeof(RegistrationFormValidation))]
    public class PostLoginUI : Menu
    {
        private AndroidBackButton androidBackBtn;
        public Button ctaBtn;
        public Button skipBtn;
        public RectTransform backgroundRect;

        public override void Awake()
        {
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            base.Awake();

            EventManager.StartListening<NavMethod>("PostLogin", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            
            screenName = "PostLogin";
        }

        private void Start()
        {
            // On iPhone X layouts, the background's top edge is raised by 100 units: offsetMax.y
            // is the top edge's offset from its anchor, so adding to it stretches the rect upward.
            if(SafeZoneController.isIPhoneX)
            {
                backgroundRect.offsetMax = new Vector2(backgroundRect.offsetMax.x, backgroundRect.offsetMax.y + 100);
            }
        }

        private void SetupUI()
        {

        }

        /// <summary>
        /// The first switch chooses the slide direction for forward or back navigation, and the
        /// second wires or unwires buttons to match.
        /// </summary>
        public void OnNavigation(NavMethod method)
        {
            switch (method)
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

            switch (method)
            {
                case NavMethod.Show:
                case NavMethod.ShowOnBack:
                    AddListeners();
                    // SetupUI runs after the listeners are wired but currently does nothing.
                    SetupUI();
                    break;
                case NavMethod.Hide:
                case NavMethod.HideOnBack:
                    RemoveListeners();
                    break;
            }
        }

        public void AddListeners()
        {
            androidBackBtn.pressed.AddListenerOnce(OnBack);
			ctaBtn.onClick.AddListenerOnce(OnCTA);
            skipBtn.onClick.AddListenerOnce(OnSkip);
        }

        public void RemoveListeners()
        {
            androidBackBtn.pressed.RemoveListener(OnBack);
			ctaBtn.onClick.RemoveListener(OnCTA);
            skipBtn.onClick.RemoveListener(OnSkip);
        }
        
        /// <summary>
        /// Android back hides this screen with the back animation and returns to BrandSelect with
        /// the back animation.
        /// </summary>
        private void OnBack()
        {
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent("BrandSelect", NavMethod.ShowOnBack);
        }

        private void OnCTA()
        {
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent("ClaimYourPackIntro", NavMethod.Show);
        }

        /// <summary>
        /// Skip moves forward to BrandSelect with the forward animation, unlike back, which uses
        /// the back animation.
        /// </summary>
        private void OnSkip()
        {
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent("BrandSelect", NavMethod.Show);
        }
    }
}
