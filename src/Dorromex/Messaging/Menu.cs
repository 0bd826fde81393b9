using Dorromex.ExtensionMethods;
using UnityEngine;

namespace Dorromex.Messaging
{
    /// <summary>
    /// Base of every screen and overlay. A menu starts hidden; the show transitions make it visible
    /// and interactable, the hide transitions hide it. The change happens after the optional delay.
    /// </summary>
    public class Menu : MonoBehaviour
    {
        /// <summary>
        /// The screenName of the last visible screen that left forwards (PushOffToLeft). Back hides
        /// leave it alone, and overlays (null screenName) are never recorded.
        /// </summary>
        public static string previousScreen;

        public string screenName;

        /// <summary>
        /// The part of the screen that holds its form or body, set in the prefab.
        /// </summary>
        public RectTransform content;

        public CanvasGroup canvasGroup { get; protected set; }

        public virtual void Awake()
        {
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }

            HideImmediately();
        }

        public void PushOnFromRight(float delay = 0f) { Change(true, false, delay); }
        public void PushOffToLeft(float delay = 0f) { Change(false, true, delay); }
        public void PushOnFromLeft(float delay = 0f) { Change(true, false, delay); }
        public void PushOffToRight(float delay = 0f) { Change(false, false, delay); }
        public void SlideInFromRight(float delay = 0f) { Change(true, false, delay); }
        public void SlideOffToRight(float delay = 0f) { Change(false, false, delay); }
        public void FadeIn() { Change(true, false, 0f); }
        public void FadeOut() { Change(false, false, 0f); }
        public void ShowImmediately() { Change(true, false, 0f); }
        public void HideImmediately() { Change(false, false, 0f); }
        public void Hide() { Change(false, false, 0f); }

        /// <summary>
        /// Makes the menu take input again; it does not touch the alpha.
        /// </summary>
        public void Enable()
        {
            canvasGroup.interactable = true;
        }

        void Change(bool show, bool forward, float delay)
        {
            if (delay > 0f)
            {
                this.Invoke(() => Change(show, forward, 0f), delay);
                return;
            }

            if (!show && forward && screenName != null && canvasGroup.alpha > 0f)
            {
                previousScreen = screenName;
            }

            canvasGroup.alpha = show ? 1f : 0f;
            canvasGroup.interactable = show;
        }
    }
}
