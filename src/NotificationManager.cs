/*
 * Polls the service for notifications every 15 seconds through Unity's Invoke, starting 15 seconds
 * after Start, and waits without a request while PlayerModel.userDetails is null. Every successful
 * reply, whether from a poll, a read or a delete, replaces the stored list as a whole and recounts
 * the unread items. Deleting shows a processing indicator and, on failure, raises a popup whose
 * callback retries the same delete. A failed poll or read is ignored, and the next poll goes ahead
 * as normal.
 */
using Dorromex.Messaging;
using Dorromex.Services;
using Dorromex.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
    public class NotificationManager : MonoBehaviour
    {
        /// <summary>
        /// Seconds between polls, and also the delay before the first one.
        /// </summary>
        const float POLL_TIME = 15f;

        public static NotificationManager instance;

        public List<NotificationVO> notifications = new List<NotificationVO>();
        public int lastChecked;

        int unreadCount;
        public int UnreadCount { get { return unreadCount; } }

        ZenroLioService service;
    
        void Awake()
        {
            // A second instance only logs an error and then still takes over the static slot.
            if (instance != null) {
                Debug.LogError("Two instances of notification manager in the scene");
            }

            instance = this;
        }

        void Start()
        {
            service = FindObjectOfType<ZenroLioService>();
            Invoke("GetNotifications", POLL_TIME);
        }

        public void GetNotifications()
        {
            // Clears the pending timer, so calling this by hand does not leave two poll loops
            // running; one new timer is set below on each path.
            CancelInvoke();

            if (PlayerModel.userDetails == null)
            {
                Invoke("GetNotifications", POLL_TIME);
                return;
            }

            service.GetNotifications(
                (response) => {
                    ProcessNotifications(response);
                },
                (request) => {
                }
            );

            // Scheduled straight after the request is sent, not after its reply, so the poll
            // cadence stays fixed even when a reply is slow or never comes.
            Invoke("GetNotifications", POLL_TIME);
        }

        public void ReadNotification(string notificationId)
        {
            service.ReadNotification(
                notificationId,
                (response) => {
                    ProcessNotifications(response);
                },
                (request) => {
                }
            );
        }

        public void DeleteNotification(string notificationId)
        {
            EventManager.TriggerEvent("Processing", NavMethod.Show);

            service.DeleteNotification(
                notificationId,
                (response) => {
                    EventManager.TriggerEvent("Processing", NavMethod.Hide);
                    ProcessNotifications(response);
                },
                (request) => {
                    EventManager.TriggerEvent("Processing", NavMethod.Hide);

                    EventManager.TriggerEvent("PlaceholderPopup",
                        new PlaceholderPopupEvent("NO INTERNET CONNECTION", 
                            "An internet connection is required. Please check your connection to the internet and tap 'OK' to retry.",
                            () => { DeleteNotification(notificationId); }
                        )
                    );
                }
            );
        }

        void ProcessNotifications(NotificationsResponseVO response)
        {
            // The list and count are rebuilt from scratch, so items missing from the reply
            // disappear locally.
            notifications.Clear();
            unreadCount = 0;

            foreach (NotificationVO n in response.notifications)
            {
                notifications.Add(n);

                // unread arrives as a string, and only an exact "1" counts; for example, replies
                // with unread values "1", "0" and "1" give a count of 2.
                if (n.unread == "1")
                {
                    unreadCount++;
                }
            }

            // Keeps the reply's now value; nothing in this class reads it back.
            lastChecked = response.now;
        }
    }
}
