/*
 * Shows the credits screen: it slides in from the right on a "Credits" Show and slides back out on
 * Hide. The "All" channel delivers the same commands, so a broadcast Hide dismisses it as well.
 * Buttons are wired only while the screen is shown, so the back button and the Android back key
 * act only then.
 */
using UnityEngine;
using Dorromex;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using UnityEngine.UI;

namespace ZenroLio {
	public class CreditsUI : Menu {
		public Button backBtn;

		private AndroidBackButton androidBackBtn;

		public override void Awake() {
			base.Awake();

			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			EventManager.StartListening<NavMethod>("Credits", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = null;
		}

		public void OnNavigation(NavMethod method) {
			switch(method) {
				case NavMethod.Show:
					SlideInFromRight(0);
					AddListeners();
					break;
				case NavMethod.Hide:
					SlideOffToRight(0);
					RemoveListeners();
					break;
			}
		}

		public void AddListeners() {
			backBtn.onClick.AddListenerOnce(OnBack);
			androidBackBtn.pressed.AddListenerOnce(OnBack);
		}

		public void RemoveListeners() {
			backBtn.onClick.RemoveListener(OnBack);
			androidBackBtn.pressed.RemoveListener(OnBack);
		}

		/// <summary>
		/// After the swish effect this goes through OnNavigation, so the slide-out and the unwiring
		/// always happen together.
		/// </summary>
		void OnBack() {
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
			OnNavigation(NavMethod.Hide);
		}
	}
}
