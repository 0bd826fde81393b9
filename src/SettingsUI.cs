/*
 * Runs a slide-in settings panel that sits over the screen named in currentEventName. Awake
 * subscribes OnNavigation to the "Settings" and "All" events. Show fills in labels, fades in a
 * tappable backing, slides the panel in and wires the buttons, and Hide undoes these steps. Most
 * handlers close the panel, then raise EventManager events that hide the screen beneath and show
 * another. Test drive, brochure and claim pack are unlocked only when userDetails.over21 is 1.
 */
using DG.Tweening;
using EasyMobile;
using Dorromex;
using Dorromex.Messaging;
using Dorromex.Mobile;
using Dorromex.Utils;
using Dorromex.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Dorromex.ExtensionMethods;

namespace ZenroLio
{
    public class SettingsUI : Menu
    {
        /// <summary>
        /// Event name of the screen beneath this menu; handlers send it Hide, or HideOnBack when
        /// going home.
        /// </summary>
        public static string currentEventName;
        public Button backBtn;
        public Button homeBtn;
        public Button notificationsBtn;
        public Button logoutBtn;

        public Button usernameBtn;
        public TextMeshProUGUI userName;

        public SelfHidingElement copiedMessage;
        
        public Button infoBtn;
        public Button howToPlayBtn;
        public TextMeshProUGUI buildNumber;
        /// <summary>
        /// Full-screen backing button behind the panel; tapping it acts as back once ShowBacking
        /// lets it receive raycasts.
        /// </summary>
        public Button offMenu;

        public Button bookATestDriveBtn;
        public GameObject bookATestDriveOverlay;
        public Button requestBrochureBtn;
        public GameObject requestBrochureOverlay;

        public GameObject keepMeInformedOverlay;
        
        public Button settingsBtn;
        public Button privacyPolicyBtn;
        public Button creditsBtn;

        public Button claimPackBtn;
        
        AndroidBackButton androidBackBtn;

        ZenroLioService service;
        ZenroLioUI zenroLioUI;
        
        /// <summary>
        /// True between a Show and the next Hide, so Hide runs once even though both "Settings" and
        /// "All" reach this menu.
        /// </summary>
        bool onScreen;

        public override void Awake()
        {
            // Found before OnNavigation is subscribed, so OnLogout can rely on the service once
            // the listeners exist.
            service = FindObjectOfType<ZenroLioService>();
            
            androidBackBtn = gameObject.AddComponent<AndroidBackButton>();

            base.Awake();

            EventManager.StartListening<NavMethod>("Settings", OnNavigation);
            EventManager.StartListening<NavMethod>("All", OnNavigation);

            zenroLioUI = FindObjectOfType<ZenroLioUI>();

            screenName = null;
        }

        /// <summary>
        /// Reads PlayerModel.userDetails directly, so a Show needs user details to be loaded; the
        /// version label comes from Application.version.
        /// </summary>
        void Populate()
        {
            userName.text = PlayerModel.userDetails.username;
            buildNumber.text = "VERSION " + Application.version;
        }

        /// <summary>
        /// Fades the backing to 70% opacity over 0.3 seconds and turns raycasts on, so taps beside
        /// the panel hit offMenu.
        /// </summary>
        void ShowBacking()
        {
            offMenu.image.DOFade(0.7f, 0.3f);
            offMenu.image.raycastTarget = true;
        }

        /// <summary>
        /// Raycasts stop at once, so touches reach the screen beneath while the fade is still
        /// running.
        /// </summary>
        void HideBacking()
        {
            offMenu.image.DOFade(0f, 0.3f);
            offMenu.image.raycastTarget = false;
        }

        /// <summary>
        /// Show does not check onScreen, so Show and Hide must come in pairs; other NavMethod
        /// values such as HideOnBack are ignored.
        /// </summary>
        public void OnNavigation(NavMethod method)
        {
            switch (method)
            {
                case NavMethod.Show:
                    Populate();
                    ShowBacking();
                    SlideInFromRight();
                    AddListeners();
                    onScreen = true;
                    break;
                case NavMethod.Hide:
                    if (onScreen)
                    {
                        HideBacking();
                        SlideOffToRight();
                        RemoveListeners();
                        onScreen = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Copies the text shown in the username label, while OnUsername copies from PlayerModel
        /// through UniClipboard.
        /// </summary>
        public void CopyUsernameToClipboard()
        {
            GUIUtility.systemCopyBuffer = userName.text;
        }

        /// <summary>
        /// Plain AddListener does not check for duplicates, so this must run once per Show and be
        /// matched by RemoveListeners.
        /// </summary>
        public void AddListeners()
        {
            backBtn.onClick.AddListener(OnBack);
            logoutBtn.onClick.AddListener(OnLogout);
            androidBackBtn.pressed.AddListener(OnBack);
            homeBtn.onClick.AddListener(OnHome);
            notificationsBtn.onClick.AddListener(OnNotifications);
            usernameBtn.onClick.AddListener(OnUsername);
            infoBtn.onClick.AddListener(OnInfo);
            offMenu.onClick.AddListener(OnBack);
            howToPlayBtn.onClick.AddListener(OnHowToPlay);
            settingsBtn.onClick.AddListener(OnSettings);
            privacyPolicyBtn.onClick.AddListener(OnPrivacyPolicy);
            creditsBtn.onClick.AddListener(OnCredits);

            // A null userDetails falls into the locked branch, so a missing profile is treated the
            // same as over21 not being 1.
            if (PlayerModel.userDetails != null && PlayerModel.userDetails.over21 == 1)
            {
                bookATestDriveBtn.interactable = true;
                requestBrochureBtn.interactable = true;
                
                bookATestDriveOverlay.SetActive(false);
                requestBrochureOverlay.SetActive(false);
                
                bookATestDriveBtn.onClick.AddListener(OnBookTestDrive);
                requestBrochureBtn.onClick.AddListener(OnRequestBrochure);
                
                // Claim pack needs both flags; over21 1 with claimPackAvailable 0 unlocks test
                // drive and brochure but hides claim pack.
                if (PlayerModel.userDetails.claimPackAvailable == 1)
                {
                    claimPackBtn.gameObject.SetActive(true);
                    claimPackBtn.onClick.AddListener(OnClaimPack);
                }
                else
                {
                    claimPackBtn.gameObject.SetActive(false);
                }
            }
            else
            {
                bookATestDriveBtn.interactable = false;
                requestBrochureBtn.interactable = false;
                
                bookATestDriveOverlay.SetActive(true);
                requestBrochureOverlay.SetActive(true);
                
                claimPackBtn.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Removal re-reads the same PlayerModel flags, so it drops the conditional listeners only
        /// if those flags still match their values at Show.
        /// </summary>
        public void RemoveListeners()
        {
            backBtn.onClick.RemoveListener(OnBack);
            logoutBtn.onClick.RemoveListener(OnLogout);
            androidBackBtn.pressed.RemoveListener(OnBack);
            homeBtn.onClick.RemoveListener(OnHome);
            notificationsBtn.onClick.RemoveListener(OnNotifications);
            usernameBtn.onClick.RemoveListener(OnUsername);
            infoBtn.onClick.RemoveListener(OnInfo);
            offMenu.onClick.RemoveListener(OnBack);
            howToPlayBtn.onClick.RemoveListener(OnHowToPlay);
            settingsBtn.onClick.RemoveListener(OnSettings);
            privacyPolicyBtn.onClick.RemoveListener(OnPrivacyPolicy);
            creditsBtn.onClick.RemoveListener(OnCredits);

            if (PlayerModel.userDetails != null && PlayerModel.userDetails.over21 == 1)
            {   
                bookATestDriveBtn.onClick.RemoveListener(OnBookTestDrive);
                requestBrochureBtn.onClick.RemoveListener(OnRequestBrochure);

                if (PlayerModel.userDetails.claimPackAvailable == 1)
                    claimPackBtn.onClick.RemoveListener(OnClaimPack);
            }
        }

        /// <summary>
        /// Closes the panel and the screen beneath, and sets TutorialUI.fromScreen to "home" before
        /// the tutorial's Show is raised.
        /// </summary>
        void OnHowToPlay()
        {
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent(currentEventName, NavMethod.Hide);
            TutorialUI.fromScreen = "home";
            EventManager.TriggerEvent("Tutorial", NavMethod.Show);
        }

        void OnShare()
        {
            Sharing.ShareText("Example Motors ZenroLio is great! Download the app and we’ll have a game.","Example Motors ZenroLio");
        }

        /// <summary>
        /// Only this panel is hidden, and the screen under it stays in place while EditDetails
        /// shows.
        /// </summary>
        void OnEditDetails()
        {
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent("EditDetails", NavMethod.Show);
        }

        void OnEditNotifications()
        {
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent("EditNotifications", NavMethod.Show);
        }

        /// <summary>
        /// Copies the username from PlayerModel and calls copiedMessage.Show with 2; the panel
        /// stays open.
        /// </summary>
        void OnUsername()
        {
            UniClipboard.SetText(PlayerModel.userDetails.username);
            copiedMessage.Show(2);
        }

        void OnInfo()
        {
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent("Information", NavMethod.Show);
        }

        /// <summary>
        /// Shows Processing, then calls Logout with success and failure callbacks that run
        /// identical steps, so the user reaches WelcomeMenu either way.
        /// </summary>
        public void OnLogout()
        {
            EventManager.TriggerEvent("Processing", NavMethod.Show);

            service.Logout(r =>
            {
                EventManager.TriggerEvent("Processing", NavMethod.Hide);
                OnNavigation(NavMethod.Hide);
                EventManager.TriggerEvent(currentEventName, NavMethod.Hide);
                EventManager.TriggerEvent("WelcomeMenu", NavMethod.Show);
            },r =>
            {
                EventManager.TriggerEvent("Processing", NavMethod.Hide);
                OnNavigation(NavMethod.Hide);
                EventManager.TriggerEvent(currentEventName, NavMethod.Hide);
                EventManager.TriggerEvent("WelcomeMenu", NavMethod.Show);
            });
        }

        /// <summary>
        /// Shared by the back button, the Android back key and the backing tap; it plays the swish
        /// sound and hides only this panel.
        /// </summary>
        void OnBack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
        }

        /// <summary>
        /// From any screen except BrandSelect, this sends HideOnBack to the current screen and
        /// ShowOnBack to BrandSelect; on BrandSelect it only closes the panel.
        /// </summary>
        void OnHome()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
            if (currentEventName != "BrandSelect")
            {
                EventManager.TriggerEvent(currentEventName, NavMethod.HideOnBack);
                EventManager.TriggerEvent("BrandSelect", NavMethod.ShowOnBack);
            }
        }

        /// <summary>
        /// Hides the screen beneath as well, unlike OnSettings, before showing Notifications.
        /// </summary>
        void OnNotifications()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent(currentEventName, NavMethod.Hide);
            EventManager.TriggerEvent("Notifications", NavMethod.Show);
        }

        /// <summary>
        /// BookATestDriveUI serves several page types, and the static pageType is set before the
        /// BookATestDrive Show event is raised.
        /// </summary>
        void OnBookTestDrive()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent(currentEventName, NavMethod.Hide);          
            BookATestDriveUI.pageType = BookATestDriveUI.PageType.BookTestDrive;
            EventManager.TriggerEvent("BookATestDrive", NavMethod.Show);
        }

        void OnRequestBrochure()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent(currentEventName, NavMethod.Hide);           
            BookATestDriveUI.pageType = BookATestDriveUI.PageType.RequestBrochure;
            EventManager.TriggerEvent("BookATestDrive", NavMethod.Show);
        }

        void OnSettings()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);           
            EventManager.TriggerEvent("EditDetails", NavMethod.Show);
        }

        void OnKeepMeInformed()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent(currentEventName, NavMethod.Hide);
            BookATestDriveUI.pageType = BookATestDriveUI.PageType.KeepMeInformed;
            EventManager.TriggerEvent("BookATestDrive", NavMethod.Show);
        }
        
        /// <summary>
        /// Picks one of four claim pack screens: a received screen when claimedPack is 1, with its
        /// variant chosen by a PlayerPrefs flag, otherwise an intro chosen by sylezaOver.
        /// </summary>
        void OnClaimPack()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent(currentEventName, NavMethod.Hide);
            
            if (PlayerModel.userDetails.claimedPack == 1)
            {
                // GetInt returns 0 for a missing key, so an absent key and a value other than 1
                // both select ClaimYourPackReceived.
                if (PlayerPrefs.HasKey("ttjlr2019cypgw") && PlayerPrefs.GetInt("ttjlr2019cypgw") == 1)
                    EventManager.TriggerEvent("ClaimYourPackReceivedSyleza", NavMethod.Show);
                else
                    EventManager.TriggerEvent("ClaimYourPackReceived", NavMethod.Show);
            }
            else
            {
                // When sylezaOver is 1 the plain intro shows. Any other value shows the other
                // intro.
                if (PlayerModel.userDetails.sylezaOver == 1)
                    EventManager.TriggerEvent("ClaimYourPackIntro", NavMethod.Show);
                else
                    EventManager.TriggerEvent("ClaimYourPackIntroSyleza", NavMethod.Show);
            }
        }

        /// <summary>
        /// Opens the policy page through Application.OpenURL and leaves the panel open.
        /// </summary>
        void OnPrivacyPolicy()
        {
            Application.OpenURL("https://www.brand-one.example/privacy-policy/index.html");
        }

        void OnCredits()
        {
            AudioManager.instance.PlaySfx("zapsplat_warfare_knife_swish_air_slash_movement_004");
            OnNavigation(NavMethod.Hide);
            EventManager.TriggerEvent("Credits", NavMethod.Show);
        }
    }
}
