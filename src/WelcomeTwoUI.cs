/*
 * Shows the second welcome screen, reached from WelcomeOne when claimPackAvailable is 1. Forward
 * and back moves use different transition pairs. Next hides with Hide and shows WelcomeMenu with
 * Show. Previous and the Android back key use HideOnBack and ShowOnBack, so both screens slide the
 * other way.
 */
using UnityEngine;
using Dorromex;
using Dorromex.Messaging;
using UnityEngine.UI;
using Dorromex.Mobile;
using Dorromex.ExtensionMethods;

namespace ZenroLio {
	public class WelcomeTwoUI : Menu {
		public Button nextBtn;
		public Button previousBtn;

		private AndroidBackButton androidBackBtn;

		public override void Awake() {
			base.Awake();

			// Added at runtime so the device back key can be wired next to the Previous button; it
			// is listened to only while the screen is shown.
			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			EventManager.StartListening<NavMethod>("WelcomeTwo", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "WelcomeTwo";
		}

		public void OnNavigation(NavMethod method) {
			switch(method) {
				case NavMethod.Show:
					PushOnFromRight(0);
					break;
				case NavMethod.Hide:
					PushOffToLeft(0);
					break;
				case NavMethod.ShowOnBack:
					PushOnFromLeft(0);
					break;
				case NavMethod.HideOnBack:
					PushOffToRight(0);
					break;
			}
			switch(method) {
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

		public void AddListeners() {
			nextBtn.onClick.AddListenerOnce(OnNext);
			previousBtn.onClick.AddListenerOnce(OnPrevious);
			androidBackBtn.pressed.AddListenerOnce(OnPrevious);
		}

		public void RemoveListeners() {
			nextBtn.onClick.RemoveListener(OnNext);
			previousBtn.onClick.RemoveListener(OnPrevious);
			androidBackBtn.pressed.RemoveListener(OnPrevious);
		}

		public void OnPrevious() {
			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent<NavMethod>("WelcomeOne", NavMethod.ShowOnBack);
		}

		public void OnNext() {
			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("WelcomeMenu", NavMethod.Show);
		}
	}
}
