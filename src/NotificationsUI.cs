/*
 * Drives a notifications screen that slides in and out on "Notifications" and "All" navigation
 * events. While it is shown, it lists notifications from the NotificationManager under unread and
 * previous headings, and opens a popup for the one the player taps. Update watches the manager's
 * lastChecked counter. When that counter moves and no popup is open, SetupNotificationEntries
 * runs, but it rebuilds the list only if a read/unread fingerprint of the list has changed. The
 * popup's buttons all act on the shared notification field. Ordinary notifications are deleted
 * through the manager. Notifications of type "mp" hold a game id in data, which the service uses
 * to end or ready that game.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Dorromex.Services;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using System.Collections.Generic;

namespace ZenroLio
{
    public class NotificationsUI : Menu
    {
		public Button backBtn;
		public Button manageBtn;
        public NotificationEntry notificationEntryPrefab;
        public GameObject scrollLabelPrefab;
        public GameObject notificationsContainer;


        public GameObject notificationPopup;
        public TextMeshProUGUI notificationMessageText;
        public Button deleteNotificationBtn;
        public Button closeNotificationBtn;
        public Button okNotificationBtn;
        public Button playNotificationBtn;
        public Button messageBodyBtn;


        private AndroidBackButton androidBackBtn;
        private NotificationManager notificationManager;
        /// <summary>
        /// Fingerprint of the last rendered list. A real fingerprint is either empty or starts with
        /// "u" or "r", so resetting this to "dirty" makes the next SetupNotificationEntries call
        /// rebuild.
        /// </summary>
        private string dirtyString = "dirty";
        private MPGameVO currentInvite;

        private ZenroLioService service;

        private bool visible = false;
        /// <summary>
        /// Last NotificationManager.lastChecked value acted on. RemoveListeners resets it to 0, so
        /// on the next show Update refreshes as soon as the manager's value is nonzero.
        /// </summary>
        private int lastChecked = 0;
        /// <summary>
        /// Notification currently shown in the popup, or null while the popup is closed; the
        /// delete, play and message-body handlers all read it.
        /// </summary>
        private NotificationVO notification;


        public override void Awake()
        {
            // Added at runtime rather than in the scene; AddListeners and RemoveListeners wire its
            // pressed event to OnBack.
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            base.Awake();

            notificationManager = FindObjectOfType<NotificationManager>();

            EventManager.StartListening<NavMethod>("Notifications", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            screenName = null;
        }

        

        private void Start()
        {
            service = FindObjectOfType<ZenroLioService>();
        }

        public void Update()
        {
            // Refreshing waits while the popup is open, so the list is not torn down and rebuilt
            // under it. Any lastChecked change made meanwhile is picked up once the popup closes.
            if(visible && !notificationPopup.activeSelf && lastChecked != NotificationManager.instance.lastChecked)
            {
                lastChecked = NotificationManager.instance.lastChecked;

                SetupNotificationEntries();
            }
        }


        /// <summary>
        /// The first switch picks the slide direction: forward navigation moves right-to-left and
        /// back navigation moves left-to-right. The second switch wires input on either kind of
        /// show and unwires it on either kind of hide.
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
			manageBtn.onClick.AddListenerOnce(OnManage);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
            deleteNotificationBtn.onClick.AddListenerOnce(OnDeleteNotification);
            closeNotificationBtn.onClick.AddListenerOnce(OnOkNotification);
            okNotificationBtn.onClick.AddListenerOnce(OnOkNotification);
            playNotificationBtn.onClick.AddListenerOnce(OnPlayNotification);
            messageBodyBtn.onClick.AddListenerOnce(OnMessageBody);

            // Each show starts with the popup closed and no selected notification, so Update is
            // free to build the list.
            visible = true;
            notification = null;
            notificationPopup.SetActive(false);
        }

        public void RemoveListeners()
        {
			backBtn.onClick.RemoveListener(OnBack);
			manageBtn.onClick.RemoveListener(OnManage);
            androidBackBtn.pressed.RemoveListener(OnBack);

            // Clearing lastChecked and the fingerprint makes the next show rebuild the list from
            // scratch instead of trusting stale state.
            visible = false;
            lastChecked = 0;
            dirtyString = "dirty";
        }

        private void SetupNotificationEntries()
        {
            // For example, unread id 5 followed by read id 7 gives "u5r7". An identical string
            // means the order, ids and read states all match what is on screen, so nothing is
            // redrawn.
            string s = "";

            foreach(NotificationVO notification in notificationManager.notifications)
            {
                s += notification.unread == "1" ? "u" + notification.id : "r" +  notification.id;
            }

            if(s == dirtyString)
            {
                return;
            }

            dirtyString = s;

            // Unity's Destroy removes the old children at the end of the frame, after the new ones
            // are parented below.
            foreach (Transform child in notificationsContainer.transform)
            {
                Destroy(child.gameObject);
            }

            // Splitting into two lists keeps the manager's order within each group while putting
            // every unread notification first.
            List<NotificationVO> unread = new List<NotificationVO>();
            List<NotificationVO> read = new List<NotificationVO>();

            foreach(NotificationVO notification in notificationManager.notifications)
            {
                if(notification.unread == "1")
                {
                    unread.Add(notification);
                }
                else
                {
                    read.Add(notification);
                }
            }

            if(unread.Count > 0)
            {
                // Children are parented in creation order, so sibling order is: UNREAD label,
                // unread entries, PREVIOUS label, read entries. The position and scale are reset
                // after SetParent so each child sits at its parent's origin at unit scale.
                GameObject unreadLabelGo = GameObject.Instantiate(scrollLabelPrefab, Vector3.zero, Quaternion.identity);
                unreadLabelGo.transform.SetParent(notificationsContainer.transform);
                unreadLabelGo.transform.localPosition = Vector3.zero;
                unreadLabelGo.transform.localScale = Vector3.one;
                unreadLabelGo.GetComponentInChildren<TextMeshProUGUI>().text = "UNREAD";

                foreach (NotificationVO notification in unread)
                {
                    NotificationEntry entry = GameObject.Instantiate(notificationEntryPrefab, Vector3.zero, Quaternion.identity);
                    entry.transform.SetParent(notificationsContainer.transform);
                    entry.transform.localPosition = Vector3.zero;
                    entry.transform.localScale = Vector3.one;
                    // Each entry gets OnNotificationClick as its callback, which opens the popup
                    // for that notification.
                    entry.Setup(notification, OnNotificationClick);
                }
            }

            if(read.Count > 0)
            {
                GameObject readLabelGo = GameObject.Instantiate(scrollLabelPrefab, Vector3.zero, Quaternion.identity);
                readLabelGo.transform.SetParent(notificationsContainer.transform);
                readLabelGo.transform.localPosition = Vector3.zero;
                readLabelGo.transform.localScale = Vector3.one;
                readLabelGo.GetComponentInChildren<TextMeshProUGUI>().text = "PREVIOUS";

                foreach (NotificationVO notification in read)
                {
                    NotificationEntry entry = GameObject.Instantiate(notificationEntryPrefab, Vector3.zero, Quaternion.identity);
                    entry.transform.SetParent(notificationsContainer.transform);
                    entry.transform.localPosition = Vector3.zero;
                    entry.transform.localScale = Vector3.one;
                    entry.Setup(notification, OnNotificationClick);
                }
            }

            // With no notifications at all, a single label reading NO NOTIFICATIONS fills the
            // list.
            if(unread.Count == 0 && read.Count == 0)
            {
                GameObject unreadLabelGo = GameObject.Instantiate(scrollLabelPrefab, Vector3.zero, Quaternion.identity);
                unreadLabelGo.transform.SetParent(notificationsContainer.transform);
                unreadLabelGo.transform.localPosition = Vector3.zero;
                unreadLabelGo.transform.localScale = Vector3.one;
                unreadLabelGo.GetComponentInChildren<TextMeshProUGUI>().text = "NO NOTIFICATIONS";
            }


        }

        /// <summary>
        /// Hides with the back animation, then reshows whichever screen Menu.previousScreen names,
        /// also with the back animation.
        /// </summary>
        public void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent(Menu.previousScreen, NavMethod.ShowOnBack);
        }

        /// <summary>
        /// Moves forward to the EditNotifications screen.
        /// </summary>
        public void OnManage()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent("EditNotifications", NavMethod.Show);
        }

        /// <summary>
        /// An unread notification is marked read through the manager before the popup opens. The
        /// resulting list change is drawn only after the popup closes, because Update skips while
        /// it is open.
        /// </summary>
        private void OnNotificationClick(NotificationVO notification)
        {
            if(notification.unread == "1")
            {
                NotificationManager.instance.ReadNotification(notification.id);
            }

            this.notification = notification;
            notificationPopup.SetActive(true);
            notificationMessageText.text = notification.message;


            // The type check ignores case, so "MP" and "mp" both count. Multiplayer notifications
            // show Play in place of OK.
            bool isMpNotification = notification.type.ToLower() == "mp";
            okNotificationBtn.gameObject.SetActive(!isMpNotification);
            playNotificationBtn.gameObject.SetActive(isMpNotification);
        }

        /// <summary>
        /// Non-multiplayer notifications are deleted directly through the manager. For a
        /// multiplayer one, the game is ended on the server, and the popup closes and notifications
        /// are re-fetched whether that call succeeds or fails.
        /// </summary>
        private void OnDeleteNotification()
        {
            if(notification.type.ToLower() != "mp")
            {
                NotificationManager.instance.DeleteNotification(notification.id);
                notification = null;
                notificationPopup.SetActive(false);
            }
            else
            {
                // The data field must hold the game id as an integer string, because int.Parse
                // throws on anything else.
                int gameId = int.Parse(notification.data);

                // The Processing overlay stays up until one of the two EndGame callbacks hides it.
                EventManager.TriggerEvent("Processing", NavMethod.Show);
                service.EndGame(gameId, (response) => {
                    EventManager.TriggerEvent("Processing", NavMethod.Hide);
                    NotificationManager.instance.GetNotifications();

                    notification = null;
                    notificationPopup.SetActive(false);
                }, (request) => {
                    EventManager.TriggerEvent("Processing", NavMethod.Hide);
                    NotificationManager.instance.GetNotifications();

                    notification = null;
                    notificationPopup.SetActive(false);
                });
            }
        }

        /// <summary>
        /// Used by both the close and OK buttons; it only dismisses the popup.
        /// </summary>
        private void OnOkNotification()
        {
            notification = null;
            notificationPopup.SetActive(false);
        }

        /// <summary>
        /// Marks the player ready for the invite's game. On success, it stores the returned game in
        /// MultiplayerModel, hides this screen and shows the countdown. On failure, the popup stays
        /// open and an error notice appears.
        /// </summary>
        private void OnPlayNotification()
        {
            int gameId = int.Parse(notification.data);

            EventManager.TriggerEvent("Processing", NavMethod.Show);
            service.SetReadyPlayer(gameId, (response) => {
                EventManager.TriggerEvent("Processing", NavMethod.Hide);
                MultiplayerModel.game = response.game;
                OnNavigation(NavMethod.Hide);
                EventManager.TriggerEvent("MultiplayerInviteCountdown", NavMethod.Show);
            }, (e) => {
                EventManager.TriggerEvent("Processing", NavMethod.Hide);
                EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Error connecting to the server\n\nPlease check your connection and try again", () => {
                     
                }));
            });

            
        }

        /// <summary>
        /// Blank or null URLs are ignored; otherwise the trimmed URL is handed to
        /// Application.OpenURL.
        /// </summary>
        private void OnMessageBody()
        {
            if(notification.url == null || notification.url.Trim() == "")
            {
                return;
            }

            Application.OpenURL(notification.url.Trim());
        }
    }
}
