using UnityEngine;
using UnityEngine.Events;

namespace Dorromex.Mobile
{
    /// <summary>
    /// Raises pressed when the back key (Escape) goes down while the menu it sits on is the
    /// top-most one showing.
    /// </summary>
    public class AndroidBackButton : MonoBehaviour
    {
        public UnityEvent pressed = new UnityEvent();

        /// <summary>
        /// Set once a button has raised the current press.
        /// </summary>
        static bool pressTaken;
        /// <summary>
        /// Counts the times a menu has come on, so the one that came on last is the top-most.
        /// </summary>
        static int shownCount;

        CanvasGroup canvasGroup;
        bool showing;
        bool wasShowing;
        int shownAt;

        void Update()
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            showing = canvasGroup == null || canvasGroup.alpha > 0f;
            if (showing && !wasShowing)
            {
                shownAt = ++shownCount;
            }

            if (!Input.GetKeyDown(KeyCode.Escape))
            {
                pressTaken = false;
            }
            // The press goes to one menu only, chosen before any handler runs, so a screen that
            // the handler brings on does not take the same press again.
            else if (!pressTaken)
            {
                pressTaken = true;
                AndroidBackButton top = null;
                foreach (AndroidBackButton button in FindObjectsOfType<AndroidBackButton>())
                {
                    if (button.showing && (top == null || button.shownAt > top.shownAt))
                    {
                        top = button;
                    }
                }
                if (top != null)
                {
                    top.pressed.Invoke();
                }
            }

            wasShowing = showing;
        }
    }
}
