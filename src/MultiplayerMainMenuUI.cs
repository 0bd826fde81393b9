/*
 * Offers two ways into multiplayer: inviting a named player or a random match. While the screen is
 * shown, it puts up the shared bars with OnBack as their back handler, wires the hardware back key
 * to the same method and hooks both buttons. Hiding it takes the bars down and unhooks everything.
 * Back leads to Home, invite to the invite-player screen and random to the random-search screen.
 */
using UnityEngine;
using Dorromex.ExtensionMethods;
using Dorromex.Mobile;
using Dorromex.Messaging;

namespace ZenroLio
{
    public class MultiplayerMainMenuUI : Menu
    {
        public PulseButton inviteBtn;
        public PulseButton randomBtn;

        AndroidBackButton androidBackBtn;

        public override void Awake()
        {
            base.Awake();

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            EventManager.StartListening<NavMethod>("MultiplayerMainMenu", OnNavigation);
            // The "All" subscription lets a broadcast navigation event reach this screen as well
            // as its own name.
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = "MultiplayerMainMenu";
        }

        public void AddListeners()
        {
            // The bars' back action and the hardware back key both call OnBack, which plays the
            // back sound itself.
            BarsUI.instance.Show("MultiplayerMainMenu", null, OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
            inviteBtn.AddCallback(OnInviteBtn);
            randomBtn.AddCallback(OnRandomBtn);
        }

        public void RemoveListeners()
        {
            // The bars are hidden on every hide, so they stay gone until some screen shows them
            // again.
            BarsUI.instance.Hide();
            androidBackBtn.pressed.RemoveListener(OnBack);
            inviteBtn.RemoveCallback();
            randomBtn.RemoveCallback();
        }

        public void OnNavigation(NavMethod method)
        {
            // Slide direction comes from the method: forward moves enter from the right, back
            // moves from the left.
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
                    break;
                case NavMethod.Hide:
                case NavMethod.HideOnBack:
                    RemoveListeners();
                    break;
            }
        }

        void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("Home", NavMethod.ShowOnBack);
        }

        void OnInviteBtn()
        {
            AudioManager.instance.PlaySfx("F_TYPE_FIRE_UP_PULL_AWAY_V4");
            // Hide runs first so this screen's listeners are detached before the next screen
            // appears.
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("MultiplayerInvitePlayer", NavMethod.Show);
        }

        void OnRandomBtn()
        {
            AudioManager.instance.PlaySfx("F_TYPE_FIRE_UP_PULL_AWAY_V4");
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("MultiplayerFindingRandom", NavMethod.Show);
        }
    }
}
