using UnityEngine;
using Facebook.Unity;

namespace ZenroLio
{
    public class FacebookService : MonoBehaviour
    {
        void Awake()
        {
            // Calls Init only once per app run; on later loads of this object it only logs an
            // activation.
            if (!FB.IsInitialized)
            {
                // Initialize the Facebook SDK
                Debug.Log("Initialising Facebook");
                FB.Init(OnInitFacebook, OnHide);
            }
            else
            {
                // Already initialized, signal an app activation App Event
                Debug.Log("Activating Facebook");
                FB.ActivateApp();
            }
        }

        void OnInitFacebook()
        {
            if (FB.IsInitialized)
            {
                Debug.Log("Activating Facebook");
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("Unable to initialse Facebook");
            }
        }

        /// <summary>
        /// Pauses the game by setting timeScale to 0 while the Facebook UI covers it, and sets it
        /// back to 1 when focus returns.
        /// </summary>
        private void OnHide(bool gameShown)
        {
            if (!gameShown)
            {
                // Pause the game - we will need to hide
                Time.timeScale = 0;
            }
            else
            {
                // Resume the game - we're getting focus again
                Time.timeScale = 1;
            }
        }
    }
}
