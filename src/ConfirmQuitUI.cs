/*
 * Shows a yes/no modal when a "ConfirmQuit" GameModalEvent arrives and reports the choice through
 * that event's callback. The callback is stored on receipt and the buttons are wired. Any answer
 * unwires the buttons, hides the panel and calls the callback with true for yes, or false for no
 * or close.
 */
using UnityEngine;
using UnityEngine.UI;
using Dorromex;
using Dorromex.Messaging;

namespace ZenroLio {
	public class ConfirmQuitUI : Menu {
		public Button yesBtn;
		public Button noBtn;
		public Button closeBtn;

		private GameModalEvent.OnComplete onComplete;

		public override void Awake() {
			base.Awake();

			EventManager.StartListening<GameModalEvent>("ConfirmQuit", OnConfirmQuit);

			screenName = null;
		}

		public void OnConfirmQuit(GameModalEvent modalEvent) {
			onComplete = modalEvent.onComplete;
			
			AddListeners();
			
			ShowImmediately();
		}

		public void AddListeners() {
			yesBtn.onClick.AddListener(OnYes);
			noBtn.onClick.AddListener(OnNo);
			// The close button counts as a refusal, the same as no.
			closeBtn.onClick.AddListener(OnNo);
		}

		public void RemoveListeners() {
			yesBtn.onClick.RemoveListener(OnYes);
			noBtn.onClick.RemoveListener(OnNo);
			closeBtn.onClick.RemoveListener(OnNo);
		}

		void OnYes() {
			RemoveListeners();
			HideImmediately();
			onComplete(true);
		}

		void OnNo() {
			RemoveListeners();
			HideImmediately();
			onComplete(false);
		}
	}
}
