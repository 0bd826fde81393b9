/*
 * Boots the app. Awake keeps the screen awake, caps the frame rate, instantiates menu and overlay
 * prefabs under their safe-zone parents, and finds the ZenroLioService. Start adds Firebase if
 * needed, hides touch keyboard input, shows Intro and runs a health check. A passing check tries
 * to log in with the stored session, while a failing one shows a popup whose OK reruns the check.
 * Every login outcome records an AutoLoginStatus in ApplicationModel and then hides All.
 */
using System;
using DigitalRubyShared;
using UnityEngine;
using Dorromex.Messaging;
using Dorromex.Services;
using ZenroLio;

namespace ZenroLio
{
	public class Main : MonoBehaviour
	{
		public GameObject menusSafeZone;
		public GameObject overlaysSafeZone;

		ZenroLioService service;

		void Awake()
		{
			// Disable screen dimming
			Screen.sleepTimeout = -1;

			Application.targetFrameRate = 30;

			// This runs in Awake, so every menu and overlay is already in the scene before Start
			// triggers the Intro event.
			AddMenus();
			AddOverlays();

			// HealthCheck and AutoLogin both call this service, so one must exist in the scene by
			// Start.
			service = FindObjectOfType<ZenroLioService>();
		}

		void Start()
		{
			// Firebase
			SetupFirebase();

			SetupKeyboard();
			// Hiding the keyboard input is applied immediately and then again two seconds later.
			Invoke("SetupKeyboard", 2);

			FingersScript.Instance.CaptureGestureHandler = CaptureGestureHandler;

			EventManager.TriggerEvent<NavMethod>("Intro", NavMethod.Show);
		  
			HealthCheck();
		}

		private static bool? CaptureGestureHandler(GameObject obj)
		{
			return false;
		}

		void HealthCheck()
		{
			service.HealthCheck(OnHealthCheckSuccess, OnHealthCheckFail);
		}
	  
		void AutoLogin()
		{
			// No stored session, or an empty one, goes to registration without a server call.
			// Otherwise the session is sent for lazy login.
			if (PlayerPrefs.HasKey("session"))
			{
				service.session = PlayerPrefs.GetString("session");

				if (service.session.Equals(String.Empty))
				{
					GoToRegistration();
					return;
				}

				service.UserLazyLogin(service.session, (response) =>
				{
					// On success, the user and both QR code lists from the response are stored in
					// PlayerModel before the status is set.
					PlayerModel.userDetails = response.user;
					PlayerModel.userQRCodes = response.userQRCodes;
					PlayerModel.availableQRCodes = response.qrCodes;

					OnAutoLoginSuccess();
				},
				() =>
				{
					OnAutoLoginFailed();
				});

			}
			else
			{
				GoToRegistration();
			}
		}

		void OnHealthCheckSuccess(ServiceRequest r)
		{
			AutoLogin();
		}

		void OnHealthCheckFail(ServiceRequest r)
		{
			// The popup's OK callback reruns HealthCheck, so AutoLogin is only ever reached
			// through a check that passed.
			EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NO INTERNET CONNECTION", "An internet connection is required to play. Please check your connection to the internet and tap 'OK' to retry.", () =>
			{
				HealthCheck();
			}));
		}

		void OnAutoLoginSuccess()
		{
			ApplicationModel.autoLoginStatus = AutoLoginStatus.Success;
			EventManager.TriggerEvent<NavMethod>("All", NavMethod.Hide);
		}

		void OnAutoLoginFailed()
		{
			ApplicationModel.autoLoginStatus = AutoLoginStatus.Failed;
			EventManager.TriggerEvent<NavMethod>("All", NavMethod.Hide);
		}

		void GoToRegistration()
		{
			ApplicationModel.autoLoginStatus = AutoLoginStatus.RegistrationRequired;
			EventManager.TriggerEvent<NavMethod>("All", NavMethod.Hide);
		}

		void SetupKeyboard()
		{
			TouchScreenKeyboard.hideInput = true;
		}

		void SetupFirebase()
		{
			if (FirebaseController.instance == null)
			{
				gameObject.AddComponent<FirebaseController>();
			}
		}

		void AddMenus()
		{
			foreach (var menuName in ActiveMenus.menus)
			{
				// Each name in ActiveMenus.menus must match a prefab under
				// Resources/Prefabs/Menus. SetParent with false keeps the local rather than the
				// world placement, and the scale is then reset to 1.
				var menu = Instantiate((GameObject) Resources.Load("Prefabs/Menus/" + menuName), Vector3.zero, Quaternion.identity);
				menu.transform.SetParent(menusSafeZone.transform, false);

				menu.transform.localScale = Vector3.one;
			}
		}

		void AddOverlays()
		{
			foreach (var menuName in ActiveMenus.overlays)
			{
				var menu = Instantiate((GameObject)Resources.Load("Prefabs/Overlays/" + menuName), Vector3.zero, Quaternion.identity);
				menu.transform.SetParent(overlaysSafeZone.transform, false);

				menu.transform.localScale = Vector3.one;
			}
		}
	}
}
