/*
 * Shows the first welcome screen, driven by "WelcomeOne" and the "All" broadcast: the animation is
 * chosen first, then the wiring while shown. Next goes to WelcomeTwo when
 * PlayerModel.claimPackAvailable is exactly 1, and to WelcomeMenu for any other value, for example
 * 0.
 */
using UnityEngine;
using Dorromex;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using UnityEngine.UI;

namespace ZenroLio {
	public class WelcomeOneUI : Menu {
		public Button nextBtn;

		public override void Awake() {
			base.Awake();

			EventManager.StartListening<NavMethod>("WelcomeOne", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "WelcomeOne";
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
		}

		/// <summary>
		/// When SafeZoneController.isIPhoneX is true, hiding this screen also re-enables the first
		/// Mask found on this object or its children, whatever state other code left it in.
		/// </summary>
		public void RemoveListeners() {
			nextBtn.onClick.RemoveListener(OnNext);

			if (SafeZoneController.isIPhoneX) {
				GetComponentInChildren<Mask>().enabled = true;
			}
		}

		public void OnNext() {
			if (PlayerModel.claimPackAvailable == 1) {
				OnNavigation(NavMethod.Hide);
				EventManager.TriggerEvent<NavMethod>("WelcomeTwo", NavMethod.Show);
			} else {
				OnNavigation(NavMethod.Hide);
				EventManager.TriggerEvent<NavMethod>("WelcomeMenu", NavMethod.Show);
			}
		}
	}
}
