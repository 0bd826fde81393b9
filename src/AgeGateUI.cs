/*
 * Runs the age question screen. On show it slides in and wires its buttons and the device back
 * button, and on hide it does the reverse, driven by nav events on the "AgeGate" and "All"
 * channels. A yes answer starts a fresh UserVO with a fixed date of birth and moves to full
 * registration. A no answer fills a UserVO with a later fixed date of birth and a generated
 * password, shows the processing screen and calls RegisterUnder18. Its callbacks either move on to
 * brand selection or keep this screen up behind a popup.
 */
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Dorromex;
using Dorromex.Mobile;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;
using Dorromex.Services;

namespace ZenroLio {
    public class AgeGateUI : Menu {
        public Button yesBtn;
        public Button noBtn;
        public Button sylezaYesBtn;
        public Button sylezaNoBtn;
        public Button privacyPolicyBtn;
        public Button sylezaTermsBtn;
        public Button backBtn;

        public GameObject sylezaContainer;
        public GameObject normalContainer;
        
        UserRegistration userRegistration;
        AndroidBackButton androidBackBtn;

        /// <summary>
        /// Listening on the shared "All" channel as well means broadcasts to every screen reach
        /// OnNavigation. The back-button component is created here, and its pressed event is wired
        /// only while the screen is shown.
        /// </summary>
        public override void Awake(){
            base.Awake();
            
            userRegistration = FindObjectOfType<UserRegistration>();

        	androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            EventManager.StartListening<NavMethod>("AgeGate", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);


            screenName = "AgeGate";
        }

        /// <summary>
        /// Slide direction is chosen first, then listeners follow the same show or hide decision; a
        /// value named in neither switch does nothing.
        /// </summary>
        public void OnNavigation(NavMethod method){
            switch (method) {
                case NavMethod.Show:
                    PushOnFromRight(0.0f);
                    break;
                case NavMethod.Hide:
                    PushOffToLeft(0.0f);
                    break;
                case NavMethod.ShowOnBack:
                    PushOnFromLeft(0.0f);
                    break;
                case NavMethod.HideOnBack:
                    PushOffToRight(0.0f);
                    break;
            }

            switch (method) {
                case NavMethod.Show:
                case NavMethod.ShowOnBack:
                    AddListeners();
                    break;
                case NavMethod.Hide:
                case NavMethod.HideOnBack:
                    RemoveListeners();
                    break;
            }
        }

        public void AddListeners(){
            yesBtn.onClick.AddListenerOnce(OnYesBtn);
            noBtn.onClick.AddListenerOnce(OnNoBtn);
            sylezaYesBtn.onClick.AddListenerOnce(OnYesBtn);
            sylezaNoBtn.onClick.AddListenerOnce(OnNoBtn);
            sylezaTermsBtn.onClick.AddListenerOnce(OnSylezaTerms);
            privacyPolicyBtn.onClick.AddListenerOnce(OnPrivacyPolicy);
            backBtn.onClick.AddListenerOnce(OnBack);
        	androidBackBtn.pressed.AddListenerOnce(OnBack);

            // sylezaOver == 1 selects the normal layout; any other value shows the syleza
            // container with its terms link.
            if(PlayerModel.sylezaOver == 1){
                sylezaContainer.SetActive(false);
                normalContainer.SetActive(true);
            }else{
                sylezaContainer.SetActive(true);
                normalContainer.SetActive(false);
            }
        }

        public void RemoveListeners(){
            yesBtn.onClick.RemoveListener(OnYesBtn);
            noBtn.onClick.RemoveListener(OnNoBtn);
            sylezaYesBtn.onClick.RemoveListener(OnYesBtn);
            sylezaNoBtn.onClick.RemoveListener(OnNoBtn);
            sylezaTermsBtn.onClick.RemoveListener(OnSylezaTerms);
            privacyPolicyBtn.onClick.RemoveListener(OnPrivacyPolicy);
            backBtn.onClick.RemoveListener(OnBack);
            androidBackBtn.pressed.RemoveListener(OnBack);
        }

        /// <summary>
        /// Replaces any earlier user details with a new UserVO and leaves for full registration
        /// without contacting the server.
        /// </summary>
        void OnYesBtn(){
            UserRegistration reg = FindObjectOfType<UserRegistration>();
            reg.userDetails = new UserVO();
            reg.userDetails.dob = "01-01-1990";
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("FullRegistration", NavMethod.Show);
        }

        void OnNoBtn(){
            UserRegistration reg = FindObjectOfType<UserRegistration>();
            reg.userDetails = new UserVO();
            reg.userDetails.dob = "01-01-2017";
            // Nine characters: "1", four capitals and four lower-case letters, such as
            // "1QWERasdf"; copying it to the confirmation keeps the two fields equal.
            reg.userDetails.password = "1"+RandomString(4, true) + RandomString(4, false);
            reg.userDetails.passwordconfirm = reg.userDetails.password;
            // This screen stays shown until OnRegistrationComplete hides it.
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Show);
            reg.RegisterUnder18(OnRegistrationComplete, OnRegistrationError);
        }

    	public void OnBack(){
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");         
            OnNavigation(NavMethod.HideOnBack);
            EventManager.TriggerEvent<NavMethod>("WelcomeMenu", NavMethod.ShowOnBack);
    		
    	}

        void OnPrivacyPolicy(){
            Application.OpenURL("https://www.carbrand.example/privacy-policy/index.html");
        }

        void OnSylezaTerms(){
            Application.OpenURL("https://www.carbrand.example/terms-and-conditions/card-game.html");
        }


        void OnRegistrationComplete(UserVO user){
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("BrandSelect", NavMethod.Show);
        }

        /// <summary>
        /// Only the processing screen is hidden, so the age gate stays up with its listeners and
        /// the user can answer again.
        /// </summary>
        void OnRegistrationError(ServiceRequest r){
            EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
            EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", delegate {}));
        }


        /// <summary>
        /// Draws one random byte per character and takes it modulo the alphabet length: byte 200
        /// gives 200 % 26 = 18, the letter s, or S when capital is true. A length of 0 yields an
        /// empty string.
        /// </summary>
        private string RandomString(int length, bool capital)
        {
            var chars = "abcdefghijklmnopqrstuvwxyz";
            if(capital == true){
                chars = chars.ToUpper();
            }
            using (RandomNumberGenerator random = RandomNumberGenerator.Create()) {
                byte[] buffer = new byte[1];
                // ToArray runs every draw before the using block disposes the generator, which a
                // lazily returned sequence would not do.
                return new string(Enumerable.Repeat(chars, length)
                .Select(s => { random.GetBytes(buffer); return s[buffer[0] % s.Length]; }).ToArray());
            }
        }
    }
}
