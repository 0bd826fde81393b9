/*
 * Checks registration fields on a UserVO and reports each failing field through a UnityEvent, so
 * listeners can mark it in the form. The full check covers first name, last name, email and
 * password, and the partial check covers only the password. Both return true only when every
 * checked field passes.
 */
using Dorromex.FormInput;
using Dorromex.Utils;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenroLio
{
    [Serializable]
    public class RegistrationFormError : UnityEvent<RegFields> { }

    public class RegistrationFormValidation : MonoBehaviour
    {
        public RegistrationFormError invalidForm = new RegistrationFormError();

        /// <summary>
        /// A name passes when it has at least one character, and a null name throws instead of
        /// failing; the password check gets 6 and false, and ValidationUtils decides what they
        /// mean.
        /// </summary>
        public bool ValidateFullRegistrationForm(UserVO user)
        {
            var result = new System.Collections.Generic.Dictionary<RegFields, bool>()
            {
                { RegFields.FirstName, user.firstname.Length > 0 },
                { RegFields.LastName, user.lastname.Length > 0 },
                { RegFields.Email, ValidationUtils.ValidEmail(user.email) },
                { RegFields.Password, ValidationUtils.ValidPassword(user.password, 6, false) }
            };

            return Validation(result);
        }

        public bool ValidatePartialRegistrationForm(UserVO user)
        {
            var result = new System.Collections.Generic.Dictionary<RegFields, bool>()
            {

                { RegFields.Password, ValidationUtils.ValidPassword(user.password, 6, false) }
            };

            return Validation(result);
        }

        /// <summary>
        /// Shared by both checks, so the reporting behaviour is identical for full and partial
        /// forms.
        /// </summary>
        bool Validation(System.Collections.Generic.Dictionary<RegFields, bool> dict)
        {
            bool valid = true;

            foreach (System.Collections.Generic.KeyValuePair<RegFields, bool> kvp in dict)
            {
                // The loop does not stop at the first failure: every failing field fires
                // invalidForm once, so all bad fields can be flagged together.
                if (!kvp.Value)
                {
                    invalidForm.Invoke(kvp.Key);
                    valid = false;
                }
            }

            return valid;
        }
    }
}
