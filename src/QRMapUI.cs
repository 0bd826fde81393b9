/*
 * Shows a map screen that slides in and out on "QRMap" and "All" events. Both the on-screen back
 * button and Android back return to the QRTable screen with the back animation, and input is wired
 * only while the screen is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
    public class QRMapUI : Menu
    {
        public Button backBtn;

        public TextMeshProUGUI bannerTitle;


        private AndroidBackButton androidBackBtn;
        private Vector3 scrollContentPos;

        public override void Awake()
        {
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            base.Awake();

            EventManager.StartListening<NavMethod>("QRMap", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "QRMap";
        }

        private void SetupUI()
        {
           

            
        }

        /// <summary>
        /// The first switch picks the slide direction, and the second adds listeners on either kind
        /// of show and removes them on either kind of hide.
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
                    // SetupUI runs after the listeners are wired on every show, and is currently
                    // empty.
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
			backBtn.onClick.AddListenerOnce(OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
        }

        public void RemoveListeners()
        {
			backBtn.onClick.RemoveListener(OnBack);
            androidBackBtn.pressed.RemoveListener(OnBack);
        }
        
        /// <summary>
        /// Plays the swish sound, hides this screen with the back animation, then tells QRTable to
        /// show itself with the back animation.
        /// </summary>
        private void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent("QRTable", NavMethod.ShowOnBack);
        }
    }
}
