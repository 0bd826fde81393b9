/*
 * Checks at startup that Firebase's dependencies can be used, stores the result in
 * firebaseAvailable, and only on success hooks the messaging token and message handlers. A
 * received token is handed to the scene's ZenroLioService. SetupSubscriptions reads the
 * notification list of PlayerModel.userDetails, so the user must be loaded before it is called.
 * OnDestroy removes both handlers again.
 */
using Firebase;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroLio
{
    public class FirebaseController : MonoBehaviour
    {
        /// <summary>
        /// Set by whichever instance ran Awake last; a second instance overwrites it without any
        /// check.
        /// </summary>
        public static FirebaseController instance;

        public bool firebaseAvailable;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // ContinueWith with no scheduler may run the continuation off Unity's main thread, and
            // here it only sets the flag and hooks the events.
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
                var dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    // Firebase is ready to use
                    firebaseAvailable = true;

                    FirebaseMessaging.TokenReceived += OnTokenReceived;
                    FirebaseMessaging.MessageReceived += OnMessageReceived;
                }
                else
                {
                    firebaseAvailable = false;

                    UnityEngine.Debug.LogError(
                        System.String.Format(
                        "Could not resolve all Firebase dependencies: {0}",
                        dependencyStatus));
                }
            });
        }

        void OnDestroy()
        {
            FirebaseMessaging.TokenReceived -= OnTokenReceived;
            FirebaseMessaging.MessageReceived -= OnMessageReceived;
        }

        public void SetupSubscriptions()
        {
            foreach (UserNotification n in PlayerModel.userDetails.notifications)
            {
                // Only a value of exactly 1 subscribes; 0 or any other value unsubscribes the
                // topic.
                if (n.enabled == 1)
                    FirebaseMessaging.Subscribe(n.topic);
                else
                    FirebaseMessaging.Unsubscribe(n.topic);
            }
        }

        void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            // Looked up on each token, so a scene without a ZenroLioService makes the next line
            // throw.
            var service = FindObjectOfType<ZenroLioService>();
            service.SetAndroidToken(token.Token);
        }

        void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
        }
    }
}
