/*
 * Navigation-only screen driven by the "RedeemPackMap" and "All" events. While it is shown, the
 * on-screen and hardware back buttons lead to RedeemPack.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dorromex.ExtensionMethods;
using Dorromex.Mobile;
using Dorromex.Messaging;
using UnityEngine.Events;
using Audio;
using TMPro;

namespace ZenroLio
{
	public class RedeemPackMapUI : Menu
	{
		public Button backBtn;

		private AndroidBackButton androidBackBtn;

		private Vector3 scrollContentPos;

		public override void Awake()
		{
			// The back-button component is added before base.Awake runs.
			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            base.Awake();

			Dorromex.Messaging.EventManager.StartListening<NavMethod>("RedeemPackMap", OnNavigation);
			Dorromex.Messaging.EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "RedeemPackMap";
		}

		private void SetupUI()
		{
		}

		public void OnNavigation(NavMethod method)
		{
			// Forward moves enter from the right and leave to the left; back moves run the other
			// way, so the outgoing and incoming screens slide together.
			switch(method)
			{
				case NavMethod.Show:
					PushOnFromRight();
				break;

				case NavMethod.Hide:
					PushOffToLeft();
				break;

				case NavMethod.ShowOnBack:
					PushOnFromLeft();
				break;

				case NavMethod.HideOnBack:
					PushOffToRight();
				break;
			}

			// Listeners exist only while the screen is shown; NavMethod values outside these four
			// cases do nothing.
			switch(method)
			{
				case NavMethod.ShowOnBack:
				case NavMethod.Show:
					AddListeners();
					SetupUI();
				break;

				case NavMethod.HideOnBack:
				case NavMethod.Hide:
					RemoveListeners();
				break;
			}
		}

		public void AddListeners()
		{
			backBtn.onClick.AddListenerOnce(OnBack);

			androidBackBtn.pressed.AddListenerOnce(OnBack);
		}

		public void RemoveListeners()
		{
			backBtn.onClick.RemoveListener(OnBack);

			androidBackBtn.pressed.RemoveListener(OnBack);
		}

		private void OnBack()
		{
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			OnNavigation(NavMethod.HideOnBack);
			// Back goes to RedeemPack, not Syleza, because this map is only reached from there.
			EventManager.TriggerEvent("RedeemPack", NavMethod.ShowOnBack);
		}
	}
}
