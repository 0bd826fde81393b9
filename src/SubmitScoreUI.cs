/*
 * Form for entering a title, names and email before a score goes on the leaderboard. Each show
 * empties the form and then fills it from PlayerModel.userDetails. Submit runs a callback chain:
 * validate, save details with a submitScore flag, submit PlayerModel.latestScore, then show
 * Leaderboard. Each step runs only when the one before succeeds. The "Processing" overlay wraps
 * each request, and a failure shows a notice popup and ends the chain.
 */
using System.Collections.Generic;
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
	/// <summary>
	/// Unity adds RegistrationFormValidation when this component is added, so the GetComponent call
	/// in Awake finds one.
	/// </summary>
	[RequireComponent(typeof(RegistrationFormValidation))]
	public class SubmitScoreUI : Menu
	{
		public Button backBtn;
		public Button submitBtn;

		public Toggle mrTgl;
		public Toggle missTgl;
		public Toggle mrsTgl;
		public Toggle msTgl;

		public RegistrationFieldUI firstname;
		public RegistrationFieldUI lastname;
		public RegistrationFieldUI email;

		private RegistrationFormValidation regValidation;

		public Button prefsBtn;
		public Button privacyPolicyBtn;

		public ScrollRect scrollRect;

		private AndroidBackButton androidBackBtn;

		private Vector3 scrollContentPos;

		public override void Awake()
		{
			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
			scrollContentPos = scrollRect.content.position;
			scrollContentPos.y = 0;

            regValidation = GetComponent<RegistrationFormValidation>();
            base.Awake();

			EventManager.StartListening<NavMethod>("SubmitScore", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "SubmitScore";
		}

		private void SetupUI()
		{
			// The scroll content returns to the top on each show.
			scrollRect.content.localPosition = Vector3.zero;

			firstname.inputField.text = PlayerModel.userDetails.firstname;
			lastname.inputField.text = PlayerModel.userDetails.lastname;
			email.inputField.text = PlayerModel.userDetails.email;
            // The title is matched case-insensitively, and any other value falls back to Mr; for
            // example "MRS" turns on mrsTgl.
            switch (PlayerModel.userDetails.title.ToLower())
            {
                case "miss":
                    missTgl.isOn = true;
                    break;

                case "mrs":
                    mrsTgl.isOn = true;
                    break;

                case "ms":
                    msTgl.isOn = true;
                    break;

                default:
                    mrTgl.isOn = true;
                    break;
            }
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
					// Clear runs before SetupUI, so stored details overwrite the emptied fields
					// and the default Mr toggle.
					Clear();
					SetupUI();
					ResetErrors();
				break;

				case NavMethod.HideOnBack:
				case NavMethod.Hide:
					RemoveListeners();
				break;
			}
		}

		public void AddListeners()
		{
			submitBtn.onClick.AddListenerOnce(OnSubmit);
			backBtn.onClick.AddListenerOnce(OnBack);
			androidBackBtn.pressed.AddListenerOnce(OnBack);

			prefsBtn.onClick.AddListenerOnce(OnPrefs);
			privacyPolicyBtn.onClick.AddListenerOnce(OnPrivacyPolicy);
		}

		public void RemoveListeners()
		{
			submitBtn.onClick.RemoveListener(OnSubmit);
			backBtn.onClick.RemoveListener(OnBack);
			androidBackBtn.pressed.RemoveListener(OnBack);

			prefsBtn.onClick.RemoveListener(OnPrefs);
			privacyPolicyBtn.onClick.RemoveListener(OnPrivacyPolicy);
		}

		public void Clear()
		{
			mrTgl.isOn = true;

			firstname.Clear();
			lastname.Clear();
			email.Clear();
		}

        private void OnSubmit()
        {
            ResetErrors();

            // If validation fails or the details request errors, SubmitUserDetails never calls its
            // callback, so SubmitScore and the leaderboard step don't run.
            SubmitUserDetails(new UnityAction(() => {
                SubmitScore(new UnityAction(() => {
                    OnSubmitComplete();
                }));
            }));
		}

		private void SubmitUserDetails(UnityAction onComplete)
		{
			// All three fields are validated before any isValid is read, so each field's state is
			// updated even when an earlier one fails.
			firstname.Validate(false);
			lastname.Validate(false);
			email.Validate(false);

			if(!firstname.isValid || !lastname.isValid || !email.isValid)
			{
				return;
			}

			// The overlay appears only once validation passes, and both request callbacks hide it.
			EventManager.TriggerEvent("Processing", NavMethod.Show);

			// The checks run in order, so a later toggle overrides an earlier one: if Miss and Ms
			// were both on, "Ms" would be sent, and with none on the title stays "Mr".
			string title = "Mr";
			if(missTgl.isOn)
			{
				title = "Miss";
			}
			if(mrsTgl.isOn)
			{
				title ="Mrs";
			}
			if(msTgl.isOn)
			{
				title = "Ms";
			}

			string firstnameStr = firstname.inputField.text;
			string lastnameStr= lastname.inputField.text;
			string emailStr = email.inputField.text;

			// Field values are read at submit time and sent with "submitScore" set to "1".
			FindObjectOfType<ZenroLioService>().EditUserDetails(new Dictionary<string, string>(){
				{"title", title},
				{"firstname", firstnameStr},
				{"lastname", lastnameStr},
				{"email", emailStr},
				{"submitScore", "1"}
			}, (response) => {
				EventManager.TriggerEvent("Processing", NavMethod.Hide);

				// The server's returned user replaces the local copy before the score step runs.
				PlayerModel.userDetails = response.user;

				onComplete();
			}, (request) => {
				EventManager.TriggerEvent("Processing", NavMethod.Hide);

				this.Log("Error editing user details", Color.red);
				// Error code "2" gets the email-in-use notice. Any other code, or a null request,
				// gets the connection notice.
				if(request != null && request.errorCode != null && request.errorCode == "2")
				{
					EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "This email address is already in use by another user", () => {}));
				}
				else
				{
					EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", () => {}));
				}
			});
		}

		private void SubmitScore(UnityAction onComplete)
		{
			EventManager.TriggerEvent("Processing", NavMethod.Show);

			// The success callback takes no response, so no local state changes before the
			// leaderboard is shown.
			FindObjectOfType<ZenroLioService>().SubmitLeaderboardEntry(PlayerModel.latestScore, () => {
				EventManager.TriggerEvent("Processing", NavMethod.Hide);

				onComplete();
			}, (request) => {
				EventManager.TriggerEvent("Processing", NavMethod.Hide);

				this.Log("Error submitting score", Color.red);
			EventManager.TriggerEvent("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", () => {}));
			});
		}

		private void OnSubmitComplete()
		{
			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent("Leaderboard", NavMethod.Show);
		}

		private void OnBack()
		{
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent("Syleza", NavMethod.ShowOnBack);
		}

		private void ResetErrors()
		{
		}

		private void OnPrefs()
		{
			// This screen isn't hidden first, so its listeners stay attached while EditDetails
			// shows.
			EventManager.TriggerEvent("EditDetails", NavMethod.Show);
		}

		private void OnPrivacyPolicy()
		{
			// A fixed privacy-policy address is handed to Application.OpenURL, and this screen
			// stays where it is.
			Application.OpenURL("https://www.carmaker.example/privacy-policy/index.html");
		}
	}
}
