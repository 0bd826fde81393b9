/*
 * Drives one screen that serves three request forms (test drive, brochure and keep-me-informed),
 * chosen by the static pageType before navigation. Navigation events arrive through EventManager.
 * On show, AddListeners lays out the page for pageType and sets the brand dropdown, which rebuilds
 * the model dropdown from card data loaded once in Awake; the fields are then cleared and refilled
 * from PlayerModel.userDetails. Each submit button validates its own fields, builds a string
 * dictionary with contactType, contactBrand and contactModel, and sends it through SubmitDetails
 * to the service. On success the returned user replaces PlayerModel.userDetails and a popup leads
 * back to previousScreen; on failure a popup explains the error.
 */
using System;
using System.Collections.Generic;
using Dorromex.ExtensionMethods;
using Dorromex.Messaging;
using Dorromex;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dorromex.Web;
using Dorromex.Services;
using Dorromex.Mobile;

namespace ZenroLio
{
    /// <summary>
    /// Unity adds a RegistrationFormValidation component automatically when this one is added, so
    /// the object always carries one alongside it.
    /// </summary>
    [RequireComponent(typeof(RegistrationFormValidation))] 
    public class BookATestDriveUI : Menu
    {
        /// <summary>
        /// Shared across screens so a card or home screen can preselect a brand before navigating
        /// here; only "jaguar" and "solnonor" are matched by the code below, and back navigation
        /// resets it to "jaguar".
        /// </summary>
        public static string selectedBrand = "jaguar";
        /// <summary>
        /// Name of the model currently picked in the model dropdown; it is sent as contactModel
        /// with every submission and emptied by OnBack.
        /// </summary>
        public static string selectedModel = "";
        /// <summary>
        /// One-shot preselection: when non-empty, PopulateModelDropDownList selects the option with
        /// exactly this text and then empties it, so it applies only to the next rebuild of the
        /// list.
        /// </summary>
        public static string requestSelectedModel = "";
        
        /// <summary>
        /// The three forms this screen can show; the member name lowercased becomes the contactType
        /// sent to the server, e.g. BookTestDrive becomes "booktestdrive".
        /// </summary>
        public enum PageType
        {
            RequestBrochure,
            BookTestDrive,
            KeepMeInformed
        }

        /// <summary>
        /// Static so the calling screen can set it before triggering navigation; on each show it is
        /// read by ToggleTestDriveBrochurePage, Clear, Populate, the model filter and the blurb
        /// text.
        /// </summary>
        public static PageType pageType = PageType.RequestBrochure;
        
        /// <summary>
        /// Card data parsed once in Awake by LoadCardJSON; it supplies the models listed for each
        /// brand and the header image for each model.
        /// </summary>
        private DeckVO deckVO;
        public Dictionary<string, CardVO> cardVOs = new Dictionary<string, CardVO>();
        
        // Stuff from inspector
        public TextMeshProUGUI bannerText;
        public GameObject selectCar;
        public Button backBtn;
        public Toggle mrTgl;
        public Toggle missTgl;
        public Toggle mrsTgl;
        public Toggle msTgl;
        public ScrollRect scrollRect;
        public TextMeshProUGUI submitRequestBtnText;
        private AndroidBackButton androidBackBtn;
        private Vector3 scrollContentPos;

        /// <summary>
        /// Set when arriving through the BookATestDriveFromCard event and reset when leaving,
        /// either by back or after a successful submit.
        /// </summary>
        private bool fromCard;
        
        /// <summary>
        /// Index 0 maps to the default brand that OnBack restores; any other index maps to solnonor
        /// in OnBrandDropDownChanged.
        /// </summary>
        public Dropdown selectBrandDropDownList;
        public Dropdown selectModelDropDownList;
        public Image headerImage;
        public TextMeshProUGUI requestText;
        public TextMeshProUGUI blurbText;

        /// <summary>
        /// Holds the title toggles plus the name, email and telephone fields, shared by the
        /// brochure and keep-me-informed pages.
        /// </summary>
        public GameObject contactForm;
        /// <summary>
        /// Holds the address and telephone fields used only by the test drive page; that page sends
        /// no name, title or email.
        /// </summary>
        public GameObject batdContactForm;
        
        public GameObject batdSubmitContainer;
        public GameObject kmiSubmitContainer;
        public GameObject brochureSubmitContainer;

        public Button batdSubmitBtn;
        public Button kmiSubmitBtn;
        public Button brochureSubmitBtn;

        public Button batdPrivacyPolicyBtn;
        public Button kmiPrivacyPolicyBtn;
        public Button brochurePrivacyPolicyBtn;

        public RegistrationFieldUI firstname;
        public RegistrationFieldUI lastname;
        public RegistrationFieldUI email;
        public RegistrationFieldUI telephone;
        
        public RegistrationFieldUI batdAddress1;
        public RegistrationFieldUI batdAddress2;
        public RegistrationFieldUI batdAddress3;
        public RegistrationFieldUI batdTown;
        public RegistrationFieldUI batdPostcode;
        public RegistrationFieldUI batdTelephone;

        public override void Awake()
        {
            // Added at runtime; its pressed event is hooked to OnBack only while the screen is
            // shown.
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();
            scrollContentPos = scrollRect.content.position;
            scrollContentPos.y = 0f;

            base.Awake();

            // Three events lead here: the card variant marks fromCard first, and "All" lets one
            // broadcast drive this screen along with other screens that listen to it, such as
            // BrandSelectUI.
            EventManager.StartListening<NavMethod>("BookATestDriveFromCard", OnNavigationFromCard);
            EventManager.StartListening<NavMethod>("BookATestDrive", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);
            // The dropdown listeners are added once here and stay for the object's lifetime,
            // unlike the button listeners that AddListeners and RemoveListeners swap on each show
            // and hide.
            selectBrandDropDownList.onValueChanged.AddListener(delegate {OnBrandDropDownChanged();});
            selectModelDropDownList.onValueChanged.AddListener(delegate {OnModelDropDownChanged();});

            // The deck must be loaded before any show, because AddListeners rebuilds the model
            // list from it.
            LoadCardJSON();
            screenName = "BookATestDrive";
        }

        private void SetupUI()
        {
            // Scrolls the form back to the top so a new visit does not start partway down.
            scrollRect.content.localPosition = Vector3.zero;
        }

        public void OnNavigationFromCard(NavMethod method)
        {
            fromCard = true;
            OnNavigation(method);
        }
        
        /// <summary>
        /// The first switch runs the slide animation for the direction; the second attaches or
        /// detaches handlers and resets the form state.
        /// </summary>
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
                case NavMethod.Show:
                case NavMethod.ShowOnBack:
                    // AddListeners also sets the page layout and the dropdowns; Clear then
                    // Populate resets the title toggle to Mr and refills the visible fields from
                    // the stored user details.
                    AddListeners();
                    SetupUI();
                    Clear();
                    Populate();
                    break;
                case NavMethod.Hide:
                case NavMethod.HideOnBack:
                    // Detaching on hide stops the buttons and the Android back button from firing
                    // these handlers while the screen is hidden.
                    RemoveListeners();
                    break;
            }
        }
        

        public void AddListeners()
        {
            batdSubmitBtn.onClick.AddListenerOnce(OnBATDSubmit);
            kmiSubmitBtn.onClick.AddListenerOnce(OnKMISubmit);
            brochureSubmitBtn.onClick.AddListenerOnce(OnBrochureSubmit);
            
            backBtn.onClick.AddListenerOnce(OnBack);
            androidBackBtn.pressed.AddListenerOnce(OnBack);
            
            batdPrivacyPolicyBtn.onClick.AddListenerOnce(OnPrivacyPolicy);
            kmiPrivacyPolicyBtn.onClick.AddListenerOnce(OnPrivacyPolicy);
            brochurePrivacyPolicyBtn.onClick.AddListenerOnce(OnPrivacyPolicy);
            
            // Shows only the containers for the current pageType before the dropdowns are
            // refreshed.
            ToggleTestDriveBrochurePage();
            // Setting the brand dropdown's value fires onValueChanged when the index changes,
            // which runs PopulateModelDropDownList and empties requestSelectedModel. Saving and
            // restoring it keeps the preselected model for the explicit OnBrandDropDownChanged
            // call below.
            var dontWipe = requestSelectedModel;
            
            if(selectedBrand == "jaguar")
                selectBrandDropDownList.value = 0;
            else
                selectBrandDropDownList.value = 1;
            
            requestSelectedModel = dontWipe;
            // Called directly because setting the value fires no event when the index is
            // unchanged; this way the model list is rebuilt on every show.
            OnBrandDropDownChanged();
        }
        

        public void RemoveListeners()
        {
            batdSubmitBtn.onClick.RemoveListener(OnBATDSubmit);
            kmiSubmitBtn.onClick.RemoveListener(OnKMISubmit);
            brochureSubmitBtn.onClick.RemoveListener(OnBrochureSubmit);
            
            backBtn.onClick.RemoveListener(OnBack);
            androidBackBtn.pressed.RemoveListener(OnBack);
            
            batdPrivacyPolicyBtn.onClick.RemoveListener(OnPrivacyPolicy);
            kmiPrivacyPolicyBtn.onClick.RemoveListener(OnPrivacyPolicy);
            brochurePrivacyPolicyBtn.onClick.RemoveListener(OnPrivacyPolicy);
        }

        public void Clear()
        {
            // The test drive page clears only its address fields. The other two pages share one
            // form, so both reset the title to Mr and clear the name, telephone and email fields.
            if(pageType == PageType.BookTestDrive)
            {
                batdAddress1.Clear();
                batdAddress2.Clear();
                batdAddress3.Clear();
                batdTown.Clear();
                batdPostcode.Clear();
                batdTelephone.Clear();
            }
            else if(pageType == PageType.KeepMeInformed)
            {
                mrTgl.isOn = true;
                firstname.Clear();
                lastname.Clear();
                telephone.Clear();
                email.Clear();
            }
            else
            {
                mrTgl.isOn = true;
                firstname.Clear();
                lastname.Clear();
                telephone.Clear();
                email.Clear();
            }
        }
        
        public void Populate()
        {
            // Copies the stored user details into whichever form pageType shows, overwriting what
            // Clear left.
            if(pageType == PageType.BookTestDrive)
            {
                batdAddress1.inputField.text = PlayerModel.userDetails.address1;
                batdAddress2.inputField.text = PlayerModel.userDetails.address2;
                batdAddress3.inputField.text = PlayerModel.userDetails.address3;
                batdTown.inputField.text = PlayerModel.userDetails.town;
                batdPostcode.inputField.text = PlayerModel.userDetails.postcode;
                batdTelephone.inputField.text = PlayerModel.userDetails.telephone;
            }
            else if(pageType == PageType.KeepMeInformed)
            {
                // Title matching is case-insensitive; any value other than miss, mrs or ms,
                // including an empty one, selects Mr.
                switch(PlayerModel.userDetails.title.ToLower())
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
                
                firstname.inputField.text = PlayerModel.userDetails.firstname;
                lastname.inputField.text = PlayerModel.userDetails.lastname;
                telephone.inputField.text = PlayerModel.userDetails.telephone;
                email.inputField.text = PlayerModel.userDetails.email;
            }
            else
            {
                switch(PlayerModel.userDetails.title.ToLower())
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
                
                firstname.inputField.text = PlayerModel.userDetails.firstname;
                lastname.inputField.text = PlayerModel.userDetails.lastname;
                telephone.inputField.text = PlayerModel.userDetails.telephone;
                email.inputField.text = PlayerModel.userDetails.email;
            }
        }
        /// <summary>
        /// Uses the same field mapping as Populate, but reads from the given user and leaves the
        /// title toggles unchanged.
        /// </summary>
        public void PopulateForm(UserVO user)
        {
            if(pageType == PageType.BookTestDrive)
            {
                batdAddress1.inputField.text = user.address1;
                batdAddress2.inputField.text = user.address2;
                batdAddress3.inputField.text = user.address3;
                batdTown.inputField.text = user.town;
                batdPostcode.inputField.text = user.postcode;
                batdTelephone.inputField.text = user.telephone;
            }
            else if(pageType == PageType.KeepMeInformed)
            {
                firstname.inputField.text = user.firstname;
                lastname.inputField.text = user.lastname;
                email.inputField.text = user.email;
                telephone.inputField.text = user.telephone;
            }
            else
            {
                firstname.inputField.text = user.firstname;
                lastname.inputField.text = user.lastname;
                email.inputField.text = user.email;
                telephone.inputField.text = user.telephone;
            }
        }

        /// <summary>
        /// The reverse of PopulateForm: it writes the visible form's text into the given user,
        /// leaving the other form's fields and the title untouched.
        /// </summary>
        public void PopulateUser(UserVO user)
        {
            if(pageType == PageType.BookTestDrive)
            {
                user.address1 = batdAddress1.inputField.text;
                user.address2 = batdAddress2.inputField.text;
                user.address3 = batdAddress3.inputField.text;
                user.town = batdTown.inputField.text;
                user.postcode = batdPostcode.inputField.text;
                user.telephone = batdTelephone.inputField.text;
            }
            else if(pageType == PageType.KeepMeInformed)
            {
                user.firstname = firstname.inputField.text;
                user.lastname = lastname.inputField.text;
                user.email = email.inputField.text;
                user.telephone = telephone.inputField.text;
            }
            else
            {
                user.firstname = firstname.inputField.text;
                user.lastname = lastname.inputField.text;
                user.email = email.inputField.text;
                user.telephone = telephone.inputField.text;
            }
        }

        private void OnBATDSubmit()
        {
            // All six fields are validated before any result is read, so each field's state is
            // updated even when an earlier field fails; address3 alone passes true.
            batdAddress1.Validate(false);
            batdAddress2.Validate(false);
            batdAddress3.Validate(true);
            batdTown.Validate(false);
            batdPostcode.Validate(false);
            batdTelephone.Validate(false);

            // If any field is invalid, the submit stops here and nothing is sent.
            if(!batdAddress1.isValid || !batdAddress2.isValid || !batdAddress3.isValid || !batdTown.isValid || !batdPostcode.isValid || !batdTelephone.isValid)
                return;
            
            // The keys are the field names the service receives; contactType here is
            // "booktestdrive", and the brand and model come from the static selections.
            var details = new Dictionary<string, string> {
                {"address1", batdAddress1.inputField.text},
                {"address2", batdAddress2.inputField.text},
                {"address3", batdAddress3.inputField.text},
                {"town", batdTown.inputField.text},
                {"postcode", batdPostcode.inputField.text},
                {"telephone", batdTelephone.inputField.text},
                {"contactType", pageType.ToString().ToLower()},
                {"contactBrand", selectedBrand},
                { "contactModel", selectedModel }
            };
            
            SubmitDetails(details);
        }

        private void OnKMISubmit()
        {
            firstname.Validate(false);
            lastname.Validate(false);
            telephone.Validate(false);
            email.Validate(false);

            if(!firstname.isValid || !lastname.isValid || !telephone.isValid || !email.isValid)
                return;

            // The title defaults to Mr. The checks run in order, so if several toggles were on,
            // the last one checked (Ms) would win.
            var title = "Mr";
            
            if(missTgl.isOn)
                title = "Miss";
            
            if(mrsTgl.isOn)
                title = "Mrs";
            
            if(msTgl.isOn)
                title = "Ms";
            
            // Uses the same keys as the brochure submit; only contactType differs, being
            // "keepmeinformed" here.
            var details = new Dictionary<string, string> {
                {"title", title},
                {"firstname", firstname.inputField.text},
                {"lastname", lastname.inputField.text},
                {"email", email.inputField.text},
                {"telephone", telephone.inputField.text},
                {"contactType", pageType.ToString().ToLower()},
                {"contactBrand", selectedBrand},
                { "contactModel", selectedModel }
            };

            SubmitDetails(details);
        }

        private void OnBrochureSubmit()
        {
            firstname.Validate(false);
            lastname.Validate(false);
            telephone.Validate(false);
            email.Validate(false);

            if(!firstname.isValid || !lastname.isValid || !telephone.isValid || !email.isValid)
                return;

            // Follows the same title rule and keys as OnKMISubmit, with contactType
            // "requestbrochure".
            var title = "Mr";
            
            if(missTgl.isOn)
                title = "Miss";
            
            if(mrsTgl.isOn)
                title = "Mrs";
            
            if(msTgl.isOn)
                title = "Ms";
            
            var details = new Dictionary<string, string> {
                {"title", title},
                {"firstname", firstname.inputField.text},
                {"lastname", lastname.inputField.text},
                {"email", email.inputField.text},
                {"telephone", telephone.inputField.text},
                {"contactType", pageType.ToString().ToLower()},
                {"contactBrand", selectedBrand},
                { "contactModel", selectedModel }
            };

            SubmitDetails(details);
        }

        private void SubmitDetails(Dictionary<string, string> details)
        {
            // The service is looked up in the scene on every submit. Both callbacks first hide the
            // processing indicator, then branch on success or failure.
            FindObjectOfType<ZenroLioService>().EditUserDetails(details, delegate(UserResponseVO response) {
                EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                // The server's copy of the user replaces the cached details, so later Populate
                // calls show what was saved.
                PlayerModel.userDetails = response.user;
                OnSubmitComplete();
            }, delegate(ServiceRequest request) {
                EventManager.TriggerEvent<NavMethod>("Processing", NavMethod.Hide);
                
                // Error code "2" is the only code given its own message, the email-in-use notice;
                // a null request or any other code falls through to the connection message.
                if (request != null && request.errorCode != null && request.errorCode == "2")
                {
                    EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "This email address is already in use by another user", delegate() {}));
                    return;
                }
                
                EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Unable to connect to the server\n\nPlease check your connection and try again", delegate() {}));
            });
        }

        private void OnSubmitComplete()
        {
            // The screen is left only when the popup's callback runs. Unlike OnBack, this path
            // keeps the selected brand and model.
            EventManager.TriggerEvent<PlaceholderPopupEvent>("PlaceholderPopup", new PlaceholderPopupEvent("NOTICE", "Thanks for your details. We’ll be in touch shortly. In the meantime, we hope you’ll continue to enjoy your limited-edition ZenroLio app.", delegate() {
                OnNavigation(NavMethod.HideOnBack);
                
                if(fromCard)
                    fromCard = false;
                
                // Returns to the screen recorded in previousScreen, using the back animation.
                EventManager.TriggerEvent<NavMethod>(previousScreen, NavMethod.ShowOnBack);
            }));
        }

        /// <summary>
        /// Plays a sound and resets the static brand and model to their defaults, so a later visit
        /// without a preselection starts fresh. It then hides with the back animation and shows
        /// previousScreen.
        /// </summary>
        private void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            selectedBrand = "jaguar";
            selectedModel = "";
            OnNavigation(NavMethod.HideOnBack);
            
            if(fromCard)
                fromCard = false;
            
            EventManager.TriggerEvent<NavMethod>(previousScreen, NavMethod.ShowOnBack);
        }

        private void ToggleTestDriveBrochurePage()
        {
            // Everything is hidden first, so exactly one submit container and one form are active
            // after the branch for pageType.
            batdSubmitContainer.SetActive(false);
            kmiSubmitContainer.SetActive(false);
            brochureSubmitContainer.SetActive(false);
            contactForm.SetActive(false);
            batdContactForm.SetActive(false);
            
            if(pageType == PageType.BookTestDrive)
            {
                selectCar.SetActive(true);
                bannerText.text = "REQUEST A TEST DRIVE";
                submitRequestBtnText.text = "SUBMIT";
                requestText.text = "I'd like to test drive a";
                batdSubmitContainer.SetActive(true);
                batdContactForm.SetActive(true);
                return;
            }

            if(pageType == PageType.RequestBrochure)
            {
                selectCar.SetActive(true);
                bannerText.text = "REQUEST A BROCHURE";
                submitRequestBtnText.text = "REQUEST";
                requestText.text = "I'd like a brochure for";
                brochureSubmitContainer.SetActive(true);
                contactForm.SetActive(true);
                return;
            }

            if(pageType == PageType.KeepMeInformed)
            {
                selectCar.SetActive(true);
                bannerText.text = "KEEP ME INFORMED";
                submitRequestBtnText.text = "SUBMIT";
                requestText.text = "I'd like to hear about";
                kmiSubmitContainer.SetActive(true);
                contactForm.SetActive(true);
            }
        }

        protected virtual void LoadCardJSON()
        {
            // Reads the Data/cardData text asset from Resources and parses it with JsonUtility
            // into the DeckVO. Being protected virtual lets a subclass supply different data.
            string card_data_file_string = Resources.Load<TextAsset>("Data/cardData").text;
            deckVO = JsonUtility.FromJson<DeckVO>(card_data_file_string);
        }

        /// <summary>
        /// Builds the model options for selectedBrand in deck order, listing each model name once
        /// even when several cards share it.
        /// </summary>
        private void PopulateModelDropDownList()
        {
            List<string> optionList = new List<string>();

            for (int i = 0; i < deckVO.cards.Count; i++)
            {
                var card = deckVO.cards[i];
                
                // Card brands are lowercased before comparing, so "SOLNONOR" in the data matches
                // selectedBrand "solnonor".
                if (card.brand.ToLower() != selectedBrand) continue;
                
                // The test drive page lists only cards flagged testdrive, the brochure page only
                // cards flagged brochure, and keep-me-informed lists every model of the brand.
                if(pageType == PageType.BookTestDrive)
                {
                    if (!optionList.Contains(card.model) && card.testdrive)
                    {
                        Debug.Log("Adding test drive card");
                        optionList.Add(card.model);
                    }
                }
                else if(pageType == PageType.RequestBrochure)
                {
                    if (!optionList.Contains(card.model) && card.brochure)
                    {
                        Debug.Log("Adding brochure card");
                        optionList.Add(card.model);
                    }
                }
                else if(!optionList.Contains(card.model))
                {
                    optionList.Add(card.model);
                }
            }

            // Replaces the option list wholesale; dropdown value indices refer to this new list
            // from here on.
            selectModelDropDownList.ClearOptions();
            selectModelDropDownList.AddOptions(optionList);

            // A pending preselection picks the option whose text matches exactly. If none matches,
            // the dropdown keeps its current index, and OnModelDropDownChanged below replaces
            // selectedModel with that option's text.
            if(requestSelectedModel != null && requestSelectedModel != "")
            {
                selectedModel = requestSelectedModel;
                requestSelectedModel = "";
                
                for(int i = 0; i < selectModelDropDownList.options.Count; i++)
                {
                    if(selectModelDropDownList.options[i].text == selectedModel)
                    {
                        selectModelDropDownList.value = i;
                        break;
                    }
                }
            }
            else
            {
                // Without a preselection, the first option is chosen, which is the model of the
                // first qualifying card in the deck.
                selectModelDropDownList.value = 0;
                selectedModel = selectModelDropDownList.options[0].text;
            }
            
            // Called directly to refresh the image and blurb, since the value assignments above
            // may leave the index unchanged and so fire no event.
            OnModelDropDownChanged();
        }

        private void OnModelDropDownChanged()
        {
            // Reads the model from the dropdown, so the header image and blurb always follow what
            // is displayed.
            selectedModel = selectModelDropDownList.options[selectModelDropDownList.value].text;

            foreach (CardVO card in deckVO.cards)
            {
                // Model names compare case-insensitively; if several cards share a model, the last
                // one in the deck sets the image.
                if (selectModelDropDownList.options[selectModelDropDownList.value].text.ToLower() == card.model.ToLower())
                {
                    // One image name is swapped for another before loading; every other card loads
                    // its own image from FinalSprites/CarImages in Resources.
                    var imageString = card.image == "solnonor_030 - Range Rover 2005" ? "solnonor_007 - Range Rover" : card.image;
                    headerImage.sprite = Resources.Load<Sprite>("FinalSprites/CarImages/" + imageString);
                }
            }
            
            // Only the brochure and keep-me-informed blurbs include the model name; the test drive
            // blurb is fixed text.
            switch(pageType)
            {
                case PageType.BookTestDrive:
                    blurbText.text = "Want to get behind the wheel of a Northway or Fellstrider? Just let us know your details and we'll be in touch.";
                    break;
                case PageType.RequestBrochure:
                    blurbText.text = "Want to explore our " + selectedModel + " in more detail? Just let us know your details and we’ll send you a brochure.";
                    break;
                case PageType.KeepMeInformed:
                    blurbText.text = "Want to be kept informed about " + selectedModel + "? Just let us know your details and we’ll be in touch.";
                    break;
            }
        }
        
        /// <summary>
        /// Dropdown index 0 is jaguar; any other index is solnonor.
        /// </summary>
        private void OnBrandDropDownChanged()
        {
            if (selectBrandDropDownList.value == 0)
            {
                selectedBrand = "jaguar";
            }
            else 
            {
                selectedBrand = "solnonor";
            }

            // Reads the current model option before the list is rebuilt; PopulateModelDropDownList
            // then sets selectedModel again for the new brand.
            selectedModel = selectModelDropDownList.options[selectModelDropDownList.value].text;
            PopulateModelDropDownList();
        }

        private void OnPrefs()
        {
            EventManager.TriggerEvent<NavMethod>("EditDetails", NavMethod.Show);
        }
        
        private void OnPrivacyPolicy()
        {
            // Shared by all three privacy policy buttons; it opens the policy page outside the
            // app.
            Application.OpenURL("https://www.carmaker.example/privacy-policy/index.html");
        }
    }
}
