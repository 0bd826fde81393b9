/*
 * Hub screen for redeeming a pack, with buttons for the map, QR scanning and back. Each button
 * first hides this screen with a forward or back animation, then raises the event for the next
 * screen. The scan route uses a dedicated event so the scanner returns here, not to its usual
 * targets.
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
	public class RedeemPackUI : Menu
	{
		public Button backBtn;
		public Button mapBtn;
		public Button scanQRCodeBtn;

		private AndroidBackButton androidBackBtn;

		private Vector3 scrollContentPos;

		public override void Awake()
		{
			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            base.Awake();

			Dorromex.Messaging.EventManager.StartListening<NavMethod>("RedeemPack", OnNavigation);
			Dorromex.Messaging.EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "RedeemPack";
		}

		private void SetupUI()
		{
		}

		public void OnNavigation(NavMethod method)
		{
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
			// Every listener added here is removed in RemoveListeners, so these buttons do nothing
			// on this screen while it is hidden.
			mapBtn.onClick.AddListenerOnce(OnMap);
			scanQRCodeBtn.onClick.AddListenerOnce(OnScanQRCode);
			backBtn.onClick.AddListenerOnce(OnBack);

			androidBackBtn.pressed.AddListenerOnce(OnBack);
		}

		public void RemoveListeners()
		{
			mapBtn.onClick.RemoveListener(OnMap);
			scanQRCodeBtn.onClick.RemoveListener(OnScanQRCode);
			backBtn.onClick.RemoveListener(OnBack);

			androidBackBtn.pressed.RemoveListener(OnBack);
		}

        private void OnMap()
        {
            // Set before the Map event fires so the Map screen can read it when it handles Show.
            MapUI.initalQRCodeIndex = 99;
			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent("Map", NavMethod.Show);
		}

		private void OnScanQRCode()
		{
			OnNavigation(NavMethod.Hide);
			// "QRFromRedeemPack" rather than "QR" makes QRScannerUI set returnToRedeemPack, so its
			// back sends ShowOnBack to this screen.
			EventManager.TriggerEvent("QRFromRedeemPack", NavMethod.Show);
        }

        private void OnBack()
		{
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent("Syleza", NavMethod.ShowOnBack);
		}
	}
}
