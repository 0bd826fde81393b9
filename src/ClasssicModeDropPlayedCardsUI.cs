/*
 * Second step of classic-mode setup, where the player chooses whether played cards are dropped,
 * stored as GameState.burnRule. Yes and No both set the flag, hide this screen with a forward
 * transition, show the Processing screen and call PlayGame<ClassicMode> on the ZenroLioGame found
 * in Awake. Both the hand size chosen earlier and this flag are therefore in GameState when that
 * call is made. Back returns to ClassicModeHowManyCards with ShowOnBack.
 */
using UnityEngine;
using strange.extensions.events.impl;
using Dorromex.Messaging;
using Dorromex.Mobile;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
    public class ClasssicModeDropPlayedCardsUI : Menu
    {
        public PulseButton yesBtn;
        public PulseButton noBtn;
        private Dorromex.Mobile.AndroidBackButton androidBackBtn;
        private ZenroLioGame game;

        public override void Awake()
        {
            base.Awake();

            androidBackBtn = gameObject.AddComponent<Dorromex.Mobile.AndroidBackButton>();

            // Looked up once in Awake; if no ZenroLioGame exists in the scene, OnYes and OnNo
            // will fail when they start the game.
            game = GameObject.FindObjectOfType<ZenroLioGame>();

            EventManager.StartListening<NavMethod>("ClassicModeDropPlayedCards", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            this.screenName = "ClassicModeDropPlayedCards";
        }

        public void AddListeners()
        {
            // Registers OnBack with the bars so the on-screen back and the Android back key share
            // one handler.
            BarsUI.instance.Show("ClassicModeDropPlayedCards", null, OnBack, null);

            androidBackBtn.pressed.AddListenerOnce(OnBack);
            yesBtn.AddCallback(OnYes);
            noBtn.AddCallback(OnNo);
        }

        public void RemoveListeners()
        {
            BarsUI.instance.Hide();

            androidBackBtn.pressed.RemoveListener(OnBack);
            yesBtn.RemoveCallback();
            noBtn.RemoveCallback();
        }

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

            // Listeners are added on either show and removed on either hide, so after a hide no
            // button on this screen responds until it is shown again.
            switch (method)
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
            this.CancelInvoke();
            OnNavigation(NavMethod.HideOnBack);
            // ShowOnBack makes the hand-size screen use its backward transition and reattach its
            // handlers; GameState.startingHandSize is not touched here.
            EventManager.TriggerEvent<NavMethod>("ClassicModeHowManyCards", Dorromex.Messaging.NavMethod.ShowOnBack);
        }

        private void OnYes()
        {
            // The flag is set before PlayGame so it is in place when the game starts; OnNo differs
            // only in setting false.
            GameState.burnRule = true;
            OnNavigation(NavMethod.Hide);
            // Processing is shown before PlayGame is called; this class never hides it.
            EventManager.TriggerEvent<NavMethod>("Processing", Dorromex.Messaging.NavMethod.Show);
            game.PlayGame<ClassicMode>();
        }

        private void OnNo()
        {
            GameState.burnRule = false;
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("Processing", Dorromex.Messaging.NavMethod.Show);
            game.PlayGame<ClassicMode>();
        }
    }
}
