/*
 * Runs the login screen. Each show wires the buttons and clears the form. OnLogin sends the
 * username and password to ZenroLioService behind the Processing overlay. A successful reply
 * stores the user, their QR codes and the available codes in PlayerModel and moves to brand
 * selection; a failed one shows the error and empties the password. The masked and plain password
 * fields are kept in step every frame, so switching between them keeps what was typed.
 */
using Dorromex.ExtensionMethods;
using Dorromex.Messaging;
using Dorromex.Mobile;
using Dorromex.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenroLio
{
	public class LoginUI : Menu
	{
		public TMP_InputField username;
		public TMP_InputField password;
		public TextMeshProUGUI errorMessage;
		public Button loginBtn;
		public Button resetPasswordBtn;
		public Button showPasswordBtn;
		public Button backBtn;

		public TMP_InputField passwordInput;
		public TMP_InputField shownPasswordInput;
		public GameObject passwordGO;
		public GameObject shownPasswordGO;

		private ZenroLioService service;
		private AndroidBackButton androidBackBtn;

		public override void Awake ()
		{
			base.Awake ();

			service = Object.FindObjectOfType<ZenroLioService> ();
			androidBackBtn = gameObject.AddComponent<AndroidBackButton> ();
			EventManager.StartListening<NavMethod> ("Login", OnNavigation);
			EventManager.StartListening<NavMethod> ("All", OnNavigation);
			screenName = "Login";
		}

		void Update ()
		{
			// Whichever password field is visible is the source and is copied into the hidden one,
			// so typed text survives the show/hide toggle in either direction.
			if (shownPasswordGO.activeSelf)
			{
				passwordInput.text = shownPasswordInput.text;
			}
			else
			{
				shownPasswordInput.text = passwordInput.text;
			}
		}

		public void OnNavigation (NavMethod method)
		{
			switch (method)
			{
				case NavMethod.Show:
					PushOnFromRight ();
					break;
				case NavMethod.Hide:
					PushOffToLeft ();
					break;
				case NavMethod.ShowOnBack:
					PushOnFromLeft ();
					break;
				case NavMethod.HideOnBack:
					PushOffToRight ();
					break;
			}

			switch (method)
			{
				case NavMethod.ShowOnBack:
				case NavMethod.Show:
					AddListeners ();
					// Runs after AddListeners on both Show and ShowOnBack, so coming back to this
					// screen starts with empty fields and no error.
					Clear ();
					break;
				case NavMethod.HideOnBack:
				case NavMethod.Hide:
					RemoveListeners ();
					break;
			}
		}

		public void AddListeners ()
		{
			loginBtn.onClick.AddListenerOnce (OnLogin);
			resetPasswordBtn.onClick.AddListenerOnce (OnResetPassword);
			showPasswordBtn.onClick.AddListenerOnce (OnShowPassword);
			backBtn.onClick.AddListenerOnce (OnBack);
			androidBackBtn.pressed.AddListenerOnce (OnBack);
			BrandSelectUI.shouldSetupSubscriptions = true;
		}

		public void RemoveListeners ()
		{
			loginBtn.onClick.RemoveListener (OnLogin);
			resetPasswordBtn.onClick.RemoveListener (OnResetPassword);
			showPasswordBtn.onClick.RemoveListener (OnShowPassword);
			backBtn.onClick.RemoveListener (OnBack);
			androidBackBtn.pressed.RemoveListener (OnBack);
		}

		public void OnShowPassword ()
		{
			// Tests passwordGO's active state rather than a separate flag, so the label and the
			// visible field follow what is actually shown.
			if (passwordGO.activeSelf)
			{
				showPasswordBtn.GetComponentInChildren<TextMeshProUGUI> ().text = "HIDE";
				passwordGO.SetActive (false);
				shownPasswordGO.SetActive (true);
			}
			else
			{
				showPasswordBtn.GetComponentInChildren<TextMeshProUGUI> ().text = "SHOW";
				passwordGO.SetActive (true);
				shownPasswordGO.SetActive (false);
			}
		}

		public void OnBack ()
		{
			OnNavigation (NavMethod.HideOnBack);
			EventManager.TriggerEvent<NavMethod> ("WelcomeMenu", NavMethod.ShowOnBack);
		}

		void Clear ()
		{
			errorMessage.gameObject.SetActive (false);
			username.text = string.Empty;
			password.text = string.Empty;
			shownPasswordInput.text = string.Empty;
		}

		void OnSave ()
		{
			OnNavigation (NavMethod.Hide);
		}

		void OnRegister ()
		{
			OnNavigation (NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod> ("AgeGate", NavMethod.Show);
		}

		void OnLogin ()
		{
			// Each callback below hides the Processing overlay shown here.
			EventManager.TriggerEvent<NavMethod> ("Processing", NavMethod.Show);
			service.UserLogin (username.text, password.text, OnSuccessfulLogin, OnFailedLogin);
		}

		void OnResetPassword ()
		{
			OnNavigation (NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod> ("ForgotPassword", NavMethod.Show);
		}

		void OnSuccessfulLogin (UserLoginResponseVO response)
		{
			EventManager.TriggerEvent<NavMethod> ("Processing", NavMethod.Hide);
			Hide ();

			// PlayerModel is filled before BrandSelect is shown.
			PlayerModel.userDetails = response.user;
			PlayerModel.userQRCodes = response.userQRCodes;
			PlayerModel.availableQRCodes = response.qrCodes;

			if (PlayerModel.userDetails.over21 == 1 && PlayerModel.userDetails.claimPackAvailable == 1 && PlayerModel.userDetails.claimedPack == 0)
			{
				OnNavigation (NavMethod.Hide);
				EventManager.TriggerEvent<NavMethod> ("BrandSelect", NavMethod.Show);
			}
			else
			{
				OnNavigation (NavMethod.Hide);
				EventManager.TriggerEvent<NavMethod> ("BrandSelect", NavMethod.Show);
			}
		}

		void OnFailedLogin (ServiceRequest r)
		{
			EventManager.TriggerEvent<NavMethod> ("Processing", NavMethod.Hide);
			errorMessage.gameObject.SetActive (true);
			// Only the password fields are emptied; the username stays for another try.
			password.text = string.Empty;
			shownPasswordInput.text = string.Empty;
		}
	}
}
