/*
 * Checks the TMP_InputField on the same object by the field kind picked in the inspector. It
 * records the result in isValid and shows or hides the optional error marker to match. Clear
 * empties the text and resets both.
 */
using Dorromex.Utils;
using TMPro;
using UnityEngine;

namespace ZenroLio
{
	// This goes on the input fields in the login page
	[RequireComponent(typeof(TMP_InputField))]
	public class RegistrationFieldUI : MonoBehaviour
	{
		public RegFields field;
		public GameObject errorMarker;
		public bool isValid;
		[HideInInspector]
		public TMP_InputField inputField;

		void Awake()
		{
			inputField = GetComponent<TMP_InputField>();
		}

		public void Clear()
		{
			inputField.text = string.Empty;
			isValid = false;
			errorMarker.SetActive(false);
		}

		public void HideErrorMarker()
		{
			if (errorMarker != null) errorMarker.SetActive(false);
		}

		public void ShowErrorMarker()
		{
			if (errorMarker != null) errorMarker.SetActive(true);
		}

		/// <summary>
		/// Spaces are stripped for every kind but Password, and allowEmpty has no effect on
		/// Password. A field kind not listed here stays valid.
		/// </summary>
		public bool Validate(bool allowEmpty = false)
		{	
			// The RegFields is an emum that is set in the inspector for the input field
			isValid = true;
			string text;
			switch (field)
			{
				case RegFields.FirstName :
				case RegFields.LastName :
					text = inputField.text.Replace(" ", "");
					if (!allowEmpty && text.Length == 0) isValid = false;
					break;
				// After stripping spaces, 1 to 10 characters always fail, even with allowEmpty:
				// "555 123 4567" becomes 10 characters and is rejected.
				case RegFields.Telephone :
					text = inputField.text.Replace(" ", "");
					if (text.Length < 11 && text.Length > 0) isValid = false;	// This allows for US phone number lenght 11 without +
					else if (!allowEmpty && text.Length == 0) isValid = false;
					break;
				case RegFields.Email :
					text = inputField.text.Replace(" ", "");
					if (allowEmpty && text.Length == 0) break;
					if (!ValidationUtils.ValidEmail(text)) isValid = false;
					break;
				case RegFields.Password :
					if (!ValidationUtils.ValidPassword(inputField.text, 6, false)) isValid = false;
					break;
			}

			if (isValid)
			{
				HideErrorMarker();
			}
			else
			{
				ShowErrorMarker();
			}

			return isValid;
		}
	}
}
