using UnityEngine;
using UnityEngine.Events;

namespace Dorromex.Mobile
{
    /// <summary>
    /// Raises pressed when the back key (Escape) goes down while the menu it sits on is showing.
    /// </summary>
    public class AndroidBackButton : MonoBehaviour
    {
        public UnityEvent pressed = new UnityEvent();

        /// <summary>
        /// Set once a button has raised the current press.
        /// </summary>
        static bool pressTaken;

        CanvasGroup canvasGroup;
        bool wasShowing;

        void Update()
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            bool showing = canvasGroup == null || canvasGroup.alpha > 0f;

            if (!Input.GetKeyDown(KeyCode.Escape))
            {
                pressTaken = false;
            }
            // A screen that another screen's back handler has just brought on (showing now, not
            // at its last Update) does not take the same press again.
            else if (showing && (wasShowing || !pressTaken))
            {
                pressTaken = true;
                pressed.Invoke();
            }

            wasShowing = showing;
        }
    }
}
