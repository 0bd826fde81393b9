/*
 * Runs the full registration screen. It slides in and out on the "FullRegistration" and "All"
 * navigation events, and it hooks its buttons and field listeners only while it is shown. When the
 * user registers, the form text is copied into the shared user details object by reflection and
 * checked by the sibling RegistrationFormValidation component. If the check passes, a processing
 * screen appears and the over-18 registration request runs; its callbacks either move on to the
 * contact screen or mark the field that failed. Each frame, Update keeps the masked and plain
 * password inputs in step and raises the field container while a text input has focus.
 */
using DG.Tweening;
using System.Linq;
using System;
using Dorromex.ExtensionMethods;
using Dorromex.Messaging;
using Dorromex.Services;
using Dorromex.Mobile;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenroLio
{
	/// <summary>
	/// The RequireComponent attribute makes sure the GetComponent call in Awake finds a
	/// RegistrationFormValidation component on this same GameObject.
	/// </summary>
	[RequireComponent(typeof(RegistrationFormValidation))]
	public class FullRegistrationUI : Menu
	{
		/// <summary>
		/// Update and ResetEntitiesPosition move this container's anchored y between 500 (raised
		/// above the keyboard) and -100 (resting).
		/// </summary>
		public RectTransform entitiesContainer;
		public Button registrationBtn;
		public TextMeshProUGUI errorMessage;
		public TextMeshProUGUI emailErrorMessage;

		public Button showPasswordBtn;
		public Button backBtn;
		public Button privacyPolicyBtn;

		public Dropdown titleDropdown;
		public TMP_InputField emailInput;
		public TMP_InputField passwordInput;
		/// <summary>
		/// This is the plain-text twin of passwordInput, and OnShowPassword toggles which of the
		/// two is active. Update copies the text from whichever one is active into the other.
		/// </summary>
		public TMP_InputField shownPasswordInput;
		public GameObject passwordGO;
		public GameObject shownPasswordGO;

		private UserRegistration userRegistration;
		private RegistrationFormValidation regValidation;
		/// <summary>
		/// Awake collects these once from the children of content. Clearing, error markers and
		/// reflection-based population all loop over this array, so a field added later is never
		/// included.
		/// </summary>
		private RegistrationFieldUI[] registrationFields;
		private RegistrationFieldUI password;
		private RegistrationFieldUI confirmPassword;
		private PasswordStrength passwordStrength;
		private AndroidBackButton androidBackBtn;
		private bool delayAnimateInputs;


		public override void Awake()
		{
			userRegistration = FindObjectOfType<UserRegistration>();
			regValidation = GetComponent<RegistrationFormValidation>();
			registrationFields = content.GetComponentsInChildren<RegistrationFieldUI>();
			passwordStrength = content.GetComponentInChildren<PasswordStrength>();
			// The password entry must exist, because AddListeners and RemoveListeners subscribe to
			// its input field without a null check.
			password = Array.Find(registrationFields, x => x.field.Equals(RegFields.Password));
			confirmPassword = Array.Find(registrationFields, x => x.field.Equals(RegFields.PasswordConfirm));

			base.Awake();

			// The back-button component is added at runtime for this screen. Its pressed event is
			// wired only between Show and Hide.
			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			EventManager.StartListening<NavMethod>("FullRegistration", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = "FullRegistration";
		}

		void Update()
		{
			// Move entries up when focused to avoid keyboard overlay
			
			if (emailInput.isFocused || passwordInput.isFocused || shownPasswordInput.isFocused)
			{
				// Example: when the email field gains focus and y is at -100, y jumps to 500.
				// While the field stays focused, y is above 0, so nothing more happens.
				if (entitiesContainer.anchoredPosition.y <= 0)
				{
					entitiesContainer.anchoredPosition = new Vector2(entitiesContainer.anchoredPosition.x, 500);
				}
			}
			else
			{
				// While no input is focused and the container is raised, a reset is scheduled
				// every frame. ResetEntitiesPosition checks focus again, so moving from one field
				// to another within 0.1 s keeps the container raised.
				if (entitiesContainer.anchoredPosition.y > 0)
					Invoke(nameof(ResetEntitiesPosition), 0.1f);
			}

			// The visible input is the source of truth, so text typed into it survives when the
			// user toggles between masked and plain display.
			if (shownPasswordGO.activeSelf)
			{
				passwordInput.text = shownPasswordInput.text;
			}
			else
			{
				shownPasswordInput.text = passwordInput.text;
			}
		}

		void ResetEntitiesPosition()
		{
			if (!emailInput.isFocused && !passwordInput.isFocused && !shownPasswordInput.isFocused)
			{
				entitiesContainer.anchoredPosition = new Vector2(entitiesContainer.anchoredPosition.x, -100);
			}
		}

		private void StopDelayingAnimateInputs()
		{
			delayAnimateInputs = false;
		}

		private void StartDelayingAnimateInputs()
		{
			delayAnimateInputs = true;
		}

		private void SetupUI()
		{
			// Clear user details, keeping the age, before firing up screen
			userRegistration.userDetails.ClearExceptAge();

		}

		/// <summary>
		/// The first switch chooses the slide direction. The second switch attaches or detaches
		/// listeners. Both Show and ShowOnBack wipe the user details except age, clear every field
		/// and hide errors, so returning to this screen with back loses whatever was typed.
		/// </summary>
		public void OnNavigation(NavMethod method)
		{
			switch (method)
			{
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

			switch (method)
			{
				case NavMethod.ShowOnBack:
				case NavMethod.Show:
					AddListeners();
					SetupUI();
					Clear();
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
			regValidation.invalidForm.AddListenerOnce(OnInvalidForm);
			registrationBtn.onClick.AddListenerOnce(OnRegister);
			showPasswordBtn.onClick.AddListenerOnce(OnShowPassword);
			backBtn.onClick.AddListenerOnce(OnBack);
			androidBackBtn.pressed.AddListenerOnce(OnBack);
			password.inputField.onValueChanged.AddListenerOnce(OnPasswordChange);
			privacyPolicyBtn.onClick.AddListenerOnce(OnPrivacyPolicy);
		}

		public void RemoveListeners()
		{
			regValidation.invalidForm.RemoveListener(OnInvalidForm);
			registrationBtn.onClick.RemoveListener(OnRegister);
			showPasswordBtn.onClick.RemoveListener(OnShowPassword);
			backBtn.onClick.RemoveListener(OnBack);
			androidBackBtn.pressed.RemoveListener(OnBack);
			password.inputField.onValueChanged.RemoveListener(OnPasswordChange);
			privacyPolicyBtn.onClick.RemoveListener(OnPrivacyPolicy);
		}

		public void Clear()
		{
			emailErrorMessage.gameObject.SetActive(false);

			// Clear text on all inputs
			foreach (RegistrationFieldUI regField in registrationFields)
			{
				regField.Clear();
			}
		}

		public void OnShowPassword()
		{
			if (passwordGO.activeSelf)
			{
				// The button label reads "HIDE" while the plain input is visible and "SHOW" while
				// the masked input is visible.
				showPasswordBtn.GetComponentInChildren<TextMeshProUGUI>().text = "HIDE";
				passwordGO.SetActive(false);
				shownPasswordGO.SetActive(true);
			}
			else
			{
				showPasswordBtn.GetComponentInChildren<TextMeshProUGUI>().text = "SHOW";
				passwordGO.SetActive(true);
				shownPasswordGO.SetActive(false);
			}
		}

		/// <summary>
		/// Scores strength from 0 to 4, with one point each for a length of 6 or more, both
		/// lowercase and uppercase letters, a digit, and a special character. Example: "Abc123"
		/// gets 1 for length, 1 for mixed case and 1 for digits, with no special character, for a
		/// total of 3. "abc" scores 0.
		/// </summary>
		public void OnPasswordChange(string password)
		{
			int result = 0;

			// Any character that appears anywhere in this literal counts as special, including the
			// parentheses, question mark, brackets and quote characters.
			char[] specialChars = "(?=.*['\"()[*,-.:;<>_`{}|~@#$%^&+=!])".ToCharArray();

			int length = password.Length;
			int lower = password.Count(c => char.IsLower(c));
			int upper = password.Count(c => char.IsUpper(c));
			int number = password.Count(c => char.IsNumber(c));
			int special = password.Count(c => specialChars.Contains(c));

			if (length >= 6) result++;
			if (lower > 0 && upper > 0) result++;
			if (number > 0) result++;
			if (special > 0) result++;

			passwordStrength.SetValue(result);
		}

		/// <summary>
		/// Each enum name is lowercased to find a public field on UserVO, so RegFields.Email reads
		/// user.email. UserVO needs a public string field with the lowercased name of every enum
		/// value used by a field, or GetField returns null or the cast fails.
		/// </summary>
		public void PopulateForm(UserVO user)
		{
			foreach (RegistrationFieldUI regField in registrationFields)
			{
				string property = regField.field.ToString().ToLower();

				regField.inputField.text = (string)user.GetType().GetField(property).GetValue(user);
			}
		}

		/// <summary>
		/// The title comes from the text of the selected dropdown option. The remaining fields use
		/// the same lowercase enum-name mapping as PopulateForm, in the other direction, and every
		/// value is stored as raw input text.
		/// </summary>
		public void PopulateUser(UserVO user)
		{
			user.title = titleDropdown.options[titleDropdown.value].text;

			foreach (RegistrationFieldUI regField in registrationFields)
			{
				user.GetType().GetField(regField.field.ToString().ToLower()).SetValue(user, regField.inputField.text);
			}
		}

		public void OnBack()
		{
			// Play sfx
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");

			// HideOnBack slides this screen off to the right and removes its listeners before the
			// welcome menu slides back in from the left.
			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent<NavMethod>("WelcomeMenu", NavMethod.ShowOnBack);
		}

		private void OnRegister()
		{
			// Markers left by a previous attempt are hidden first, so only errors from this
			// attempt show. If validation fails, this method does nothing further.
			ResetErrors();

			// Gather data from the form into the user object
			PopulateUser(userRegistration.userDetails);

			// Validate before registration
			if (regValidation.ValidateFullRegistrationForm(userRegistration.userDetails))
			{
				EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);

				// Submit Registration for over 18
				userRegistration.RegisterOver18(OnRegistrationComplete, OnRegistrationError);
			}
		}

		private void OnRegistrationComplete(UserVO user)
		{
			// Hiding this screen also removes its listeners, so a late click cannot submit again
			// after success.
			OnNavigation(NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
			EventManager.TriggerEvent<NavMethod>("CanContact", NavMethod.Show);
		}

		private void OnRegistrationError(ServiceRequest r)
        {
            // The processing overlay is hidden before anything else, so the form can be used again
            // whatever the error was.
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);

            this.Log("[Error]", "Registration Failed:" + r.www.text, Color.red, Color.white);

            this.Log("[Error Code]", r.errorCode, Color.red, Color.white);

            // If Email already registered, show error
            if (r.errorCode == "2")
            {
                foreach (RegistrationFieldUI regField in registrationFields)
                {
                    if (regField.field.Equals(RegFields.Email))
                    {
                        regField.ShowErrorMarker();
                        errorMessage.text = "Email is already registered";
                        emailErrorMessage.gameObject.SetActive(true);
                        return;
                    }
                }
            }
            // If there was some sort of error - we're assuming the password was incorrect
            else
            {
                foreach (RegistrationFieldUI regField in registrationFields)
                {
                    if (regField.field.Equals(RegFields.Password))
                    {
                        regField.ShowErrorMarker();
                        errorMessage.text = "Inavlid password";
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// There is no early return, so every field UI bound to the reported enum value gets a
        /// marker.
        /// </summary>
        private void OnInvalidForm(RegFields regField)
        {
            foreach (RegistrationFieldUI regFieldUI in registrationFields)
            {
                if (regFieldUI.field.Equals(regField))
                {
                    regFieldUI.ShowErrorMarker();
                }
            }
        }

        /// <summary>
        /// Besides hiding every field's marker, this empties the general message and hides the
        /// email message, undoing everything OnRegistrationError can show.
        /// </summary>
        private void ResetErrors()
        {
            foreach (RegistrationFieldUI regField in registrationFields)
            {
                regField.HideErrorMarker();
            }

            errorMessage.text = "";
            emailErrorMessage.gameObject.SetActive(false);
        }

        private void OnPrivacyPolicy()
        {
            // Opens the privacy policy page through Application.OpenURL, which hands the address
            // to the platform's external handler.
            Application.OpenURL("https://www.carmaker.example/privacy-policy/index.html");
        }

    }
}
