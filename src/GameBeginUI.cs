/*
 * Shows a short pre-game countdown with the two player names and a rev-counter fill animation,
 * then reports completion. A "GameBegin" event either hides the screen at once, cancelling any
 * pending tick, or resets the count to MAX_COUNTDOWN, fills the name and count labels for both
 * brand layouts, stores the callback and starts a chain of Invoke calls to TimerTick. Each tick
 * schedules the next one until the count drops below zero. The screen then hides and the stored
 * callback runs with true.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using ZenroLio;

namespace ZenroLio{
    public class GameBeginUI : Menu {

        public const int MAX_COUNTDOWN = 3;

        public TextMeshProUGUI jaguarCountdownText;
        public TextMeshProUGUI solnoNorCountdownText;

        public TextMeshProUGUI jaguarPlayer1Text;
        public TextMeshProUGUI jaguarPlayer2Text;

        public TextMeshProUGUI solnoNorPlayer1Text;
        public TextMeshProUGUI solnoNorPlayer2Text;

        int countdownTimer;

        GameModalEvent.OnComplete onComplete;

        public Image jaguarRevCounterForeground;
        public Image solnoNorRevCounterForeground;
        //
        // Unity methods
        //
        public override void Awake()
        {
            base.Awake();

            EventManager.StartListening<GameModalEvent>("GameBegin", OnGameBegin);
            
            screenName = null;
        }


        public void OnGameBegin(GameModalEvent modalEvent) {

            if (modalEvent.shouldHide){
                // Cancelling the pending Invoke calls stops the countdown, so the stored
                // onComplete is never called for a screen hidden this way.
                CancelInvoke();
                RemoveListeners();
                HideImmediately();

                return;
            }

            this.countdownTimer = MAX_COUNTDOWN;
            // Both brand layouts get the same text; only the rev counter animation chooses one
            // layout by brand.
            this.jaguarCountdownText.text = countdownTimer.ToString();
            this.solnoNorCountdownText.text = countdownTimer.ToString();

            this.jaguarPlayer1Text.text = modalEvent.text1;
            this.jaguarPlayer2Text.text = modalEvent.text2;

            this.solnoNorPlayer1Text.text = modalEvent.text1;
            this.solnoNorPlayer2Text.text = modalEvent.text2;

            this.onComplete = modalEvent.onComplete;
                        
            AddListeners();
            ShowImmediately();

            AudioManager.instance.PlaySfx("zapsplat_household_hand_lotion_tube_lid_click_close_12791");
            // Invoke finds TimerTick by its name string, so renaming that method would stop the
            // countdown without a compile error.
            Invoke("TimerTick", 1.0f);

            StartRevCounterAnimation();
        }

        //
        // Public methods
        //
        public void AddListeners(){
        }
        
        public void RemoveListeners(){
            CancelInvoke();
        }

        /// <summary>
        /// With MAX_COUNTDOWN 3 the labels read 3, 2 and 1 one second apart, with a click at each.
        /// At count 0 the label still reads 1 and the next tick comes 0.25 s later at count -1, so
        /// the whole countdown takes 3.25 s.
        /// </summary>
        private void TimerTick() {
            countdownTimer -= 1;
            this.jaguarCountdownText.text = countdownTimer.ToString();
            this.solnoNorCountdownText.text = countdownTimer.ToString();
            if(countdownTimer < 0) {
                RemoveListeners();
                HideImmediately();
                // The stored callback must be non-null here, since it is invoked directly.
                onComplete(true);
            } else {
                if(countdownTimer == 0) {
                    this.jaguarCountdownText.text = "1";
                    this.solnoNorCountdownText.text = "1";
                    Invoke("TimerTick", 0.25f);
                }
                else {
                    AudioManager.instance.PlaySfx("zapsplat_household_hand_lotion_tube_lid_click_close_12791");
                    Invoke("TimerTick", 1.0f);
                }
            }
        }

        void StartRevCounterAnimation() {
            // Only the current brand's image is animated: JAGUAR uses the jaguar image, and every
            // other brand uses the solnoNor one.
            Image revCounterForeground = PlayerModel.brand == Brand.JAGUAR ? jaguarRevCounterForeground : solnoNorRevCounterForeground;
            // Five tweens play back to back on fillAmount, going 0, 0.2666, 0.0666, 0.5833, 0.3666
            // and 1 over 0.25, 0.25, 0.5, 1 and 0.5 s. That is 2.5 s in all, so the gauge is full
            // before the 3.25 s countdown ends.
            Sequence beginSequence = DOTween.Sequence();
            DOSetter<float> setter;
            setter = (x) => revCounterForeground.fillAmount = x;
            beginSequence.Append(DOTween.To(setter, 0f, 0.2666f, 0.25f));
            beginSequence.Append(DOTween.To(setter, 0.2666f, 0.0666f, 0.25f));
            beginSequence.Append(DOTween.To(setter, 0.0666f, 0.5833f, 0.5f));
            beginSequence.Append(DOTween.To(setter, 0.5833f, 0.3666f, 1f));
            beginSequence.Append(DOTween.To(setter, 0.3666f, 1, 0.5f));
        }
    }
}
