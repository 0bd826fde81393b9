/*
 * First step of classic-mode setup, where the player picks a starting hand of 5, 10 or 15 cards.
 * Navigation events sent on this screen's own channel or on "All" reach OnNavigation. It plays a
 * base Menu transition, then attaches the button and back handlers on show or detaches them on
 * hide. A card button stores its size in the static GameState.startingHandSize, hides this screen
 * and shows the ClassicModeDropPlayedCards screen, while back returns to Home.
 */
using UnityEngine;
using strange.extensions.events.impl;
using Dorromex.Messaging;
using Dorromex.Mobile;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
    public class ClassicModeHowManyCardsUI : Menu
    {
        public PulseButton fiveCardsButton;
        public PulseButton tenCardsButton;
        public PulseButton fifteenCardsButton;
        /// <summary>
        /// Added at runtime in Awake rather than assigned in the Inspector; its pressed event is
        /// wired to OnBack only while the screen is shown.
        /// </summary>
        private Dorromex.Mobile.AndroidBackButton androidBackBtn;

        public override void Awake()
        {
            base.Awake();

            androidBackBtn = gameObject.AddComponent<Dorromex.Mobile.AndroidBackButton>();

            EventManager.StartListening<NavMethod>("ClassicModeHowManyCards", OnNavigation);
            // The "All" subscription lets one broadcast drive every screen that listens on it,
            // this one included.
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            this.screenName = "ClassicModeHowManyCards";
        }

        public void AddListeners()
        {
            // The bars' back action is OnBack, the same handler as the Android back key, so both
            // leave through one path.
            BarsUI.instance.Show("ClassicModeHowManyCards", null, OnBack, null);

            androidBackBtn.pressed.AddListenerOnce(OnBack);
            fiveCardsButton.AddCallback(OnFiveCardsButton);
            tenCardsButton.AddCallback(OnTenCardsButton);
            fifteenCardsButton.AddCallback(OnFifteenCardsButton);
        }

        public void RemoveListeners()
        {
            BarsUI.instance.Hide();

            androidBackBtn.pressed.RemoveListener(OnBack);
            fiveCardsButton.RemoveCallback();
            tenCardsButton.RemoveCallback();
            fifteenCardsButton.RemoveCallback();
        }

        /// <summary>
        /// NavMethod values outside the four cases fall through both switches and do nothing.
        /// </summary>
        public void OnNavigation(Dorromex.Messaging.NavMethod method)
        {
            switch (method)
            {
                case Dorromex.Messaging.NavMethod.Show:
                    PushOnFromRight();
                    break;
                case Dorromex.Messaging.NavMethod.Hide:
                    PushOffToLeft();
                    break;
                case Dorromex.Messaging.NavMethod.ShowOnBack:
                    PushOnFromLeft();
                    break;
                case Dorromex.Messaging.NavMethod.HideOnBack:
                    PushOffToRight();
                    break;
            }

            switch(method)
            {
                case Dorromex.Messaging.NavMethod.Show:
                case Dorromex.Messaging.NavMethod.ShowOnBack:
                    AddListeners();
                    break;
                case Dorromex.Messaging.NavMethod.Hide:
                case Dorromex.Messaging.NavMethod.HideOnBack:
                    RemoveListeners();
                    break;
            }
        }

        private void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            // CancelInvoke drops any Invoke calls still pending on this component before it
            // leaves.
            this.CancelInvoke();
            // Hiding first removes this screen's handlers before Home attaches its own, so a
            // second back press is not handled here.
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("Home", Dorromex.Messaging.NavMethod.ShowOnBack);
        }

        private void OnFiveCardsButton()
        {
            // The size is stored before navigating, so it is already set when the next screen and
            // the game run; the ten and fifteen handlers differ only in this value.
            GameState.startingHandSize = 5;
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("ClassicModeDropPlayedCards", Dorromex.Messaging.NavMethod.Show);
        }

        private void OnTenCardsButton()
        {
            GameState.startingHandSize = 10;
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("ClassicModeDropPlayedCards", Dorromex.Messaging.NavMethod.Show);
        }

        private void OnFifteenCardsButton()
        {
            GameState.startingHandSize = 15;
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("ClassicModeDropPlayedCards", Dorromex.Messaging.NavMethod.Show);
        }
    }
}
