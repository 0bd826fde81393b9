/*
 * Shows the entry menu, which offers registration or login. "WelcomeMenu" and the "All" broadcast
 * both drive OnNavigation: its first switch picks the push animation and its second wires the two
 * buttons only while the menu is shown. Either button hides this screen with the forward
 * transition and then shows AgeGate for register or Login for login.
 */
using UnityEngine;
using Dorromex;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenroLio {
	public class WelcomeMenuUI : Menu {
		public Button registerBtn;
		public Button loginBtn;

		public override void Awake() {
			base.Awake();

			EventManager.StartListening<NavMethod>("WelcomeMenu", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "WelcomeMenu";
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
			registerBtn.onClick.AddListenerOnce(OnRegister);
			loginBtn.onClick.AddListenerOnce(OnLogin);
		}

		public void RemoveListeners() {
			registerBtn.onClick.RemoveListener(OnRegister);
			loginBtn.onClick.RemoveListener(OnLogin);
		}

		/// <summary>
		/// Hide runs first, so both buttons are unwired before the next screen is shown, and a
		/// repeated tap then does nothing.
		/// </summary>
		void OnRegister() {
			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("AgeGate", NavMethod.Show);
		}

		void OnLogin() {
			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("Login", NavMethod.Show);
		}
	}
}
