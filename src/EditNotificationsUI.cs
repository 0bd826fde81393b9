/*
 * Lets the player switch five push-notification topics on or off. Navigation events named
 * "EditNotifications" or "All" slide the menu in or out. On each show, SetupUI copies the enabled
 * flags from PlayerModel.userDetails.notifications onto the buttons' ToggleUI children and the
 * click listeners are attached; on each hide the listeners are removed. A click flips that topic's
 * flag in the shared list and on its toggle, sends the new value through ZenroLioService while the
 * Processing overlay shows, then refreshes Firebase subscriptions. A failed request raises a
 * PlaceholderPopup whose OK button retries the same request.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dorromex;
using Dorromex.Transitions;
using Dorromex.Messaging;
using Dorromex.Services;
using Dorromex.ExtensionMethods;
using ZenroLio;
using Dorromex.Mobile;

namespace ZenroLio{
    public class EditNotificationsUI : Menu {

        public Button backBtn;
        /// <summary>
        /// Each topic button has a ToggleUI child that shows the topic's state, and the handlers
        /// look it up with GetComponentInChildren on every use.
        /// </summary>
        public Button invitationReceivedBtn;
        public Button invitationAcceptedBtn;
        public Button packAvailability;
        public Button newestOffers;
        public Button ourFestivals;

        /// <summary>
        /// Added in Awake rather than set in the inspector, and its pressed event is wired to
        /// OnBack alongside backBtn.
        /// </summary>
        AndroidBackButton androidBackBtn;

        /// <summary>
        /// Found in Start, so it is null until then; SetUserNotification relies on it being set
        /// before any click arrives.
        /// </summary>
        ZenroLioService service;

        public override void Awake(){
            base.Awake();

            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            // Listening on both the menu's own name and "All" lets a single broadcast move every
            // menu at once.
            EventManager.StartListening<NavMethod>("EditNotifications", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = null;
        }

		private void Start()
		{			
            // FindObjectOfType returns the first active ZenroLioService in the scene, or null if
            // there is none.
            service = (ZenroLioService)FindObjectOfType(typeof(ZenroLioService));
		}

        public void OnNavigation(NavMethod method){
            // The first switch picks the slide direction: forward moves enter from the right and
            // leave to the left, and back moves mirror that.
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

            // The second switch syncs state. Every show, forward or back, reloads the toggles from
            // the model and reattaches listeners, and every hide detaches them so a hidden menu
            // ignores clicks.
            switch (method)
            {
                case NavMethod.ShowOnBack:
                case NavMethod.Show:
                    SetupUI();
					AddListeners();
                    break;
                case NavMethod.HideOnBack:
                case NavMethod.Hide:
                    RemoveListeners();
                    break;
            }
        }

        public void AddListeners(){
            backBtn.onClick.AddListenerOnce(OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);

            invitationReceivedBtn.onClick.AddListenerOnce(onInvitationReceived);
            invitationAcceptedBtn.onClick.AddListenerOnce(onInvitationAccepted);
            packAvailability.onClick.AddListenerOnce(OnPackAvailability);
            newestOffers.onClick.AddListenerOnce(OnNewestOffers);
            ourFestivals.onClick.AddListenerOnce(OnOurFestivals);
        }

        public void RemoveListeners(){
            backBtn.onClick.RemoveListener(OnBack);
            androidBackBtn.pressed.RemoveListener(OnBack);

            invitationReceivedBtn.onClick.RemoveListener(onInvitationReceived);
            invitationAcceptedBtn.onClick.RemoveListener(onInvitationAccepted);
            packAvailability.onClick.RemoveListener(OnPackAvailability);
            newestOffers.onClick.RemoveListener(OnNewestOffers);
            ourFestivals.onClick.RemoveListener(OnOurFestivals);
        }

        private void SetupUI(){
            // Entries whose topic matches none of the five cases are skipped, and a topic absent
            // from the list leaves its toggle as it was. Example: the entry {topic
            // "newest_offers", enabled 0} turns the newestOffers toggle off.
            foreach(UserNotification n in PlayerModel.userDetails.notifications){
                int index = GetNotificationListIndex(n.topic);

                // Only the value 1 counts as on; 0 or any other number shows the toggle off.
                bool enabled = n.enabled == 1;
                switch(n.topic){
                    case "invitation_received":
                        invitationReceivedBtn.GetComponentInChildren<ToggleUI>().SetToggled(enabled);
                        break;
                    case "invitation_accepted":
                        invitationAcceptedBtn.GetComponentInChildren<ToggleUI>().SetToggled(enabled);
                        break;
                    case "pack_availability":
                        packAvailability.GetComponentInChildren<ToggleUI>().SetToggled(enabled);
                        break;
                    case "newest_offers":
                        newestOffers.GetComponentInChildren<ToggleUI>().SetToggled(enabled);
                        break;
                    case "our_festivals":
                        ourFestivals.GetComponentInChildren<ToggleUI>().SetToggled(enabled);
                        break;
                }
            }
        }

        private void OnBack(){
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            // Hides with HideOnBack so this menu slides off to the right, then raises
            // "Notifications" with ShowOnBack so that menu comes in from the left.
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("Notifications", NavMethod.ShowOnBack);
        }

        /// <summary>
        /// All five toggle handlers follow the same steps: flip the flag in the shared list, flip
        /// the toggle, send the value, then refresh subscriptions.
        /// </summary>
        private void OnPackAvailability(){
             // If "pack_availability" is missing, it is added to the list first, so its own
             // entry is flipped.
             int index = GetNotificationListIndex("pack_availability");

            // A flag of 1 becomes 0 and any other value becomes 1. The local list and the toggle
            // change before the server answers, so they already show the new state while the
            // request runs.
            if(PlayerModel.userDetails.notifications[index].enabled == 1){
                PlayerModel.userDetails.notifications[index].enabled = 0;
                this.packAvailability.GetComponentInChildren<ToggleUI>().SetToggled(false);

                SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 0);
                // SetupSubscriptions is called straight after the request is started, not from its
                // success callback, so it runs before the server has confirmed the change.
                FirebaseController.instance.SetupSubscriptions();
            } else{
                PlayerModel.userDetails.notifications[index].enabled = 1;
                this.packAvailability.GetComponentInChildren<ToggleUI>().SetToggled(true);

                SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 1);
                FirebaseController.instance.SetupSubscriptions();
            }
        }

         private void OnNewestOffers(){
             // If the topic is missing, it is added with enabled 1, so the first click on it turns
             // it off: the flag goes from 1 to 0 and 0 is sent.
             int index = GetNotificationListIndex("newest_offers");

            if(PlayerModel.userDetails.notifications[index].enabled == 1){
                PlayerModel.userDetails.notifications[index].enabled = 0;
                this.newestOffers.GetComponentInChildren<ToggleUI>().SetToggled(false);

                SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 0);
                FirebaseController.instance.SetupSubscriptions();
            } else{
                PlayerModel.userDetails.notifications[index].enabled = 1;
                this.newestOffers.GetComponentInChildren<ToggleUI>().SetToggled(true);
                
                SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 1);
                FirebaseController.instance.SetupSubscriptions();
            }
        }

        private void OnOurFestivals(){
            int index = GetNotificationListIndex("our_festivals");

            if(PlayerModel.userDetails.notifications[index].enabled == 1){
                PlayerModel.userDetails.notifications[index].enabled = 0;
                this.ourFestivals.GetComponentInChildren<ToggleUI>().SetToggled(false);

                 SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 0);
                 FirebaseController.instance.SetupSubscriptions();
            } else{
                PlayerModel.userDetails.notifications[index].enabled = 1;
                this.ourFestivals.GetComponentInChildren<ToggleUI>().SetToggled(true);

                SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 1);
                FirebaseController.instance.SetupSubscriptions();
            }
        }

        private void onInvitationReceived(){
            int index = GetNotificationListIndex("invitation_received");

            if(PlayerModel.userDetails.notifications[index].enabled == 1){
                PlayerModel.userDetails.notifications[index].enabled = 0;
                this.invitationReceivedBtn.GetComponentInChildren<ToggleUI>().SetToggled(false);

                SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 0);
                FirebaseController.instance.SetupSubscriptions();
            } else{
                PlayerModel.userDetails.notifications[index].enabled = 1;
                this.invitationReceivedBtn.GetComponentInChildren<ToggleUI>().SetToggled(true);

                SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 1);
                FirebaseController.instance.SetupSubscriptions();
            }
        }

        private void onInvitationAccepted(){
            int index = GetNotificationListIndex("invitation_accepted");

            if(PlayerModel.userDetails.notifications[index].enabled == 1){
                PlayerModel.userDetails.notifications[index].enabled = 0;
                this.invitationAcceptedBtn.GetComponentInChildren<ToggleUI>().SetToggled(false);

                SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 0);
                FirebaseController.instance.SetupSubscriptions();
            } else{
                PlayerModel.userDetails.notifications[index].enabled = 1;
                this.invitationAcceptedBtn.GetComponentInChildren<ToggleUI>().SetToggled(true);

                SetUserNotification(PlayerModel.userDetails.notifications[index].topic, 1);
                FirebaseController.instance.SetupSubscriptions();
            }
        }

        /// <summary>
        /// Linear search by topic name. A missing topic is added, enabled as the server starts
        /// every topic, so callers always get that topic's own entry.
        /// </summary>
        private int GetNotificationListIndex(string topic){
            // The match uses ==, an ordinal, case-sensitive comparison, so "Newest_Offers" would
            // not find "newest_offers" and a second entry would be added.
            for(int i = 0; i < PlayerModel.userDetails.notifications.Count; i++){
                if(PlayerModel.userDetails.notifications[i].topic == topic){
                    return i;
                }
            }

            // The new entry goes at the end, so its index is the old Count; for example, a list of
            // 3 entries returns 3.
            PlayerModel.userDetails.notifications.Add(new UserNotification { topic = topic, enabled = 1 });
            return PlayerModel.userDetails.notifications.Count - 1;
        }

        private void SetUserNotification(string topic, int enabled){
            // The Processing overlay is shown before the call, and only the success callback hides
            // it.
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
            service.SetUserNotification(topic, enabled,
            () =>
            {
                EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
            }, (request) =>
            {
                // On failure a popup is raised whose OK button calls this method again with the
                // same topic and value. Each retry shows the Processing overlay again, and retries
                // go on for as long as the requests keep failing.
                EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NO INTERNET CONNECTION", "An internet connection is required to play. Please check your connection to the internet and tap 'OK' to retry.",
                () =>
                {
                    this.SetUserNotification(topic, enabled);
                }));
            });
        }

    }
}
