/*
 * Serializable user record with per-topic notification settings. The constructor gives all fifteen
 * string fields an empty string and the notification list a new list, so code such as the
 * registration checks can read Length and iterate without hitting null. ClearAll and
 * ClearExceptAge reset the form and contact fields while leaving the counters alone, and the
 * second one keeps the age answers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ZenroLio
{
    [Serializable]
    public class UserVO
    {
        [Tooltip("Username is set by the server")]
        public string username;
        public string email;
        public string firstname;
        public string lastname;
        public string dob;
        public string telephone;
        public int marketing;
        public int miles;
        public string password;
        public string passwordconfirm;
        public int over21;
        public int tutorialComplete;
        public int sylezaOver;
        public int beforeSyleza;
        public int sylezaOver2;
        public int beforeSyleza2;
        public int claimPackAvailable;
        public int claimPackAvailable2;
        public int claimedPack;

        public string title;
        public string address1;
        public string address2;
        public string address3;
        public string town;
        public string postcode;
        
        public List<UserNotification> notifications;

        /// <summary>
        /// Int fields not set here, such as the claim and syleza counters, keep their default of 0.
        /// </summary>
        public UserVO()
        {
            username = "";
            email = "";
            firstname = "";
            lastname = "";
            dob = "";
            telephone = "";
            marketing = 0;
            miles = 0;
            password = "";
            passwordconfirm = "";
            over21 = 0;
            tutorialComplete = 0;
            title = "";
            address1 = "";
            address2 = "";
            address3 = "";
            town = "";
            postcode = "";
            notifications = new List<UserNotification>();
        }

        /// <summary>
        /// Empties the notification list in place, so any other reference to the same list sees it
        /// empty too.
        /// </summary>
        public void ClearAll()
        {
            // Fields like miles and the claim and syleza counters are not reset by this method.
            title = email = firstname = lastname = dob = telephone = password = passwordconfirm = username = string.Empty;
            address1 = address2 = address3 = town = postcode = string.Empty;
            tutorialComplete = over21 = marketing = 0;
            notifications.Clear();
        }

        /// <summary>
        /// Same as ClearAll, except dob and over21 are kept, so an age answer survives the reset.
        /// </summary>
        public void ClearExceptAge()
        {
            title = email = firstname = lastname = telephone = password = passwordconfirm = username = string.Empty;
            address1 = address2 = address3 = town = postcode = string.Empty;
            tutorialComplete = marketing = 0;
            notifications.Clear();
        }
    }

    /// <summary>
    /// One topic setting: enabled == 1 subscribes the topic in SetupSubscriptions, and any other
    /// value unsubscribes it.
    /// </summary>
    [Serializable]
    public class UserNotification {
        public string topic;
        public int enabled;
    }
}
