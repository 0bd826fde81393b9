/*
 * Lets the user edit the profile held in PlayerModel.userDetails. On Show or ShowOnBack the form
 * is cleared and then refilled from that profile. Submit validates every field, builds a
 * name/value map and sends it to ZenroLioService.EditUserDetails behind a "Processing" overlay.
 * Success replaces PlayerModel.userDetails and returns to Settings; failure shows a notice popup
 * and keeps the form open.
 */
using UnityEngine;
using Dorromex;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenroLio {
	public class EditMyDetailsUI : Menu {
		public Button backBtn;
		public Dropdown titleDropdown;
		public RegistrationFieldUI firstname;
		public RegistrationFieldUI lastname;
		public RegistrationFieldUI address1;
		public RegistrationFieldUI address2;
		public RegistrationFieldUI address3;
		public RegistrationFieldUI town;
		public RegistrationFieldUI postcode;
		public RegistrationFieldUI telephone;
		public RegistrationFieldUI email;
		public Button submitBtn;

		private AndroidBackButton androidBackBtn;

		private ZenroLioService service;

		public override void Awake() {
			base.Awake();

			androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

			service = FindObjectOfType<ZenroLioService>();

			EventManager.StartListening<NavMethod>("EditDetails", OnNavigation);
			EventManager.StartListening<NavMethod>("All", OnNavigation);

			screenName = null;
		}

		/// <summary>
		/// Copies the profile into the form. The title is matched case-insensitively to a dropdown
		/// index: "MRS" gives 2, "miss" gives 1, and anything else, including "Mr", gives 0.
		/// SubmitUserDetails maps the same indices back to text, so the two tables must stay in
		/// step.
		/// </summary>
		private void SetupUI() {
			firstname.inputField.text = PlayerModel.userDetails.firstname;
			lastname.inputField.text = PlayerModel.userDetails.lastname;

			address1.inputField.text = PlayerModel.userDetails.address1;
			address2.inputField.text = PlayerModel.userDetails.address2;
			address3.inputField.text = PlayerModel.userDetails.address3;
			town.inputField.text = PlayerModel.userDetails.town;
			postcode.inputField.text = PlayerModel.userDetails.postcode;

			email.inputField.text = PlayerModel.userDetails.email;
			telephone.inputField.text = PlayerModel.userDetails.telephone;

			switch(PlayerModel.userDetails.title.ToLower()) {
				case "miss":
					titleDropdown.value = 1;
					break;
				case "mrs":
					titleDropdown.value = 2;
					break;
				case "ms":
					titleDropdown.value = 3;
					break;
				default:
					titleDropdown.value = 0;
					break;
			}
		}

		/// <summary>
		/// The first switch picks the animation and the second the wiring. ShowOnBack has no
		/// animation case, so a return to this screen only rewires it and refills the form. Hide
		/// slides the screen out, while HideOnBack pushes it out.
		/// </summary>
		public void OnNavigation(NavMethod method) {
			switch(method) {
				case NavMethod.Show:
					SlideInFromRight(0);
					break;
				case NavMethod.Hide:
					SlideOffToRight(0);
					break;
				case NavMethod.HideOnBack:
					PushOffToRight(0);
					break;
			}
			switch(method) {
				case NavMethod.Show:
					AddListeners();
					// Clear runs before SetupUI, so the form starts blank before the profile is
					// copied in.
					Clear();
					ResetErrors();
					SetupUI();
					break;
				case NavMethod.ShowOnBack:
					AddListeners();
					Clear();
					ResetErrors();
					SetupUI();
					break;
				case NavMethod.Hide:
					RemoveListeners();
					break;
				case NavMethod.HideOnBack:
					RemoveListeners();
					break;
			}
		}

		public void AddListeners() {
			submitBtn.onClick.AddListenerOnce(OnSubmitBtn);
			backBtn.onClick.AddListenerOnce(OnBackBtn);
			androidBackBtn.pressed.AddListenerOnce(OnBackBtn);
		}

		public void RemoveListeners() {
			submitBtn.onClick.RemoveListener(OnSubmitBtn);
			backBtn.onClick.RemoveListener(OnBackBtn);
			androidBackBtn.pressed.RemoveListener(OnBackBtn);
		}

		public void Clear() {
			titleDropdown.value = 0;
			firstname.Clear();
			lastname.Clear();

			address1.Clear();
			address2.Clear();
			address3.Clear();
			town.Clear();
			postcode.Clear();

			email.Clear();
			telephone.Clear();
		}

		public void ResetErrors() {
		}

		/// <summary>
		/// The callback runs only after a successful server reply and leaves through OnBack,
		/// without the back-button sound.
		/// </summary>
		void OnSubmitBtn() {
			ResetErrors();

			SubmitUserDetails(delegate()
          		{
					OnBack();
				});
		}

		/// <summary>
		/// Every field is validated before the combined check, so each field is evaluated even when
		/// an earlier one fails. Validate gets false for the name and email fields and true for the
		/// others. A single invalid field stops the submit before the overlay or the request
		/// starts.
		/// </summary>
		void SubmitUserDetails(UnityAction onComplete) {
			this.firstname.Validate(false);
			this.lastname.Validate(false);

			this.address1.Validate(true);
			this.address2.Validate(true);
			this.address3.Validate(true);
			this.town.Validate(true);
			this.postcode.Validate(true);

			this.telephone.Validate(true);
			this.email.Validate(false);

			if(!this.firstname.isValid || !this.lastname.isValid ||
				!this.telephone.isValid || !this.email.isValid ||
				!this.address1.isValid || !this.address2.isValid || !this.address3.isValid || !this.town.isValid 
				|| !this.postcode.isValid) {
			   return;
		    }

			EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);

			// Index 0 keeps "Mr"; indices 1, 2 and 3 give Miss, Mrs and Ms, the reverse of the
			// mapping in SetupUI.
			string title = "Mr";

			if(titleDropdown.value == 1) {
				title = "Miss";
			}
			
			if(titleDropdown.value == 2) {
				title = "Mrs";
			}
			
			if(titleDropdown.value == 3) {
				title = "Ms";
			}

			string firstname = this.firstname.inputField.text;
			string lastname = this.lastname.inputField.text;

			string address1 = this.address1.inputField.text;
			string address2 = this.address2.inputField.text;
			string address3 = this.address3.inputField.text;
			string town = this.town.inputField.text;
			string postcode = this.postcode.inputField.text;

			string email = this.email.inputField.text;
			string telephone = this.telephone.inputField.text;

			ZenroLioService service = FindObjectOfType<ZenroLioService>();
			Dictionary<string, string> args = new Dictionary<string, string>();

			args.Add("title", title);
			args.Add("firstname", firstname);
			args.Add("lastname", lastname);
			args.Add("address1", address1);
			args.Add("address2", address2);
			args.Add("address3", address3);
			args.Add("town", town);
			args.Add("postcode", postcode);
			args.Add("email", email);
			args.Add("telephone", telephone);

			service.EditUserDetails(args, delegate(UserResponseVO response)
				{
					EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
					// The returned user record replaces the shared profile, so later readers of
					// PlayerModel.userDetails see the saved values.
					PlayerModel.userDetails = response.user;
					onComplete();
				}, delegate(Dorromex.Services.ServiceRequest request)
				{
					// The overlay is hidden on both paths before a popup is raised. A null
					// request, or any code other than "2", gives the connection notice.
					EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                    
					// DUPLICATE EMAIL ADDRESS
					if(request != null && request.errorCode != null && request.errorCode == "2") {                     
						EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "This email address is already in use by another user", delegate()
					      {
						}));
					} else {
						EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", delegate()
					        {
						    }));
					}
				});
		}

		void OnBackBtn() {
			AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
			OnBack();
		}

		/// <summary>
		/// This is the shared exit for the back controls and for a successful save: the screen
		/// pushes off to the right and Settings is shown.
		/// </summary>
		void OnBack() {
			OnNavigation(NavMethod.HideOnBack);
			EventManager.TriggerEvent<NavMethod>("Settings", NavMethod.Show);
		}
	}
}
