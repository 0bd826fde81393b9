/*
 * Payload for the "PlaceholderPopup" event: a subject, a body text and a callback for the popup to
 * run when it completes. NotificationManager passes a callback that retries a failed delete.
 */
using Dorromex.Messaging;
using Dorromex.Modal;
using Dorromex.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
    public class PlaceholderPopupEvent
    {
        public delegate void OnComplete();

        public string subject;
        public string body;
        public OnComplete onComplete;

        public PlaceholderPopupEvent(string subject, string body, OnComplete onComplete)
        {
            this.subject = subject;
            this.body = body;
            this.onComplete = onComplete;
        }
    }
}
