/*
 * Drives the shared top and bottom navigation bars. One instance registers itself in Awake, wires
 * its buttons in Start and starts hidden. Screens call Show with their event name, an options
 * dictionary and optional back and close callbacks. Show stores these, lets SetBrand swap the
 * header text or brand logos with DOTween animations, and after a short delay sets which buttons
 * are visible. Navigation buttons end any running multiplayer game, then use EventManager to hide
 * the screen named by the stored event name and show the target screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System.Collections.Generic;

using Dorromex.Messaging;
using Dorromex.Services;
using Dorromex.ExtensionMethods;

using DG.Tweening;

namespace ZenroLio
{
  public class BarsUI : MonoBehaviour
  {
    /// <summary>
    /// Makes only the first Show skip the button delay.
    /// </summary>
    bool firstShow = true;
    Brand currentBrand = PlayerModel.brand;
    /// <summary>
    /// Event name of the screen that last called Show; the navigation handlers hide that screen and
    /// Settings receives it.
    /// </summary>
    string eventName;
    bool isDualBrand;
    BarButtonCallback onBack;
    BarButtonCallback onClose;

    public const float INVITE_POLL_RATE = 10f;
    public static BarsUI instance;

    public List<GameObject> jaguarBrandings;
    public List<GameObject> solnoNorBrandings;
    public List<GameObject> dualBrandings;
    public GameObject topBar;
    public GameObject bottomBar;
    public GameObject zenroLioLogo;
    public TextMeshProUGUI header;
    public Button backBtn;
    public Button closeBtn;
    public Button allCardsBtn;
    public Button homeBtn;
    public Button notificationsBtn;
    public Button testDriveBtn;
    public GameObject homeBtnDisabled;
    public GameObject allCardsBtnDisabled;
    public GameObject testDriveBtnDisabled;
    public Button settingsBtn;
    public Image jaguarLogo;
    public Image solnoNorLogo;
    public Image topTransition;
    public Image bottomTransition;
    public GameObject whiteTop;

    ZenroLioService service;

  	/// <summary>
  	/// Keeps a single BarsUI: any later copy destroys its own GameObject, so instance stays the
  	/// first one.
  	/// </summary>
  	void Awake()
    {
      if (instance != null)
      {
        Destroy(gameObject);
        return;
      }
      instance = this;
    }

    void Start()
    {
      service = FindObjectOfType<ZenroLioService>();
      backBtn.onClick.AddListener(OnBackClick);
      closeBtn.onClick.AddListener(OnCloseClick);
      allCardsBtn.onClick.AddListener(OnAllCardsClick);
      homeBtn.onClick.AddListener(OnHomeClick);
      notificationsBtn.onClick.AddListener(OnNotificationsClick);
      testDriveBtn.onClick.AddListener(OnTestDrive);
      settingsBtn.onClick.AddListener(OnSettingsClick);
      // Header text stays hidden until a Show call passes headerText, and Hide leaves both bars
      // off until a screen calls Show.
      header.gameObject.SetActive(false);
      Hide();
    }

    /// <summary>
    /// Option keys that are missing default to false or null; present values are cast directly, so
    /// a non-bool value for a flag key throws an InvalidCastException.
    /// </summary>
    public void Show(string eventName, Dictionary<string, object> options = null, BarButtonCallback onBack = null, BarButtonCallback onClose = null)
    {
      if (options == null) options = new Dictionary<string, object>();
      bool isDualBrand = options.ContainsKey("isDualBrand") && (bool)options["isDualBrand"];
      bool showTT = options.ContainsKey("showTT") && (bool)options["showTT"];
      bool homeDisabled = options.ContainsKey("homeDisabled") ? (bool)options["homeDisabled"] : false;
      bool allCardsDisabled = options.ContainsKey("allCardsDisabled") ? (bool)options["allCardsDisabled"] : false;
      bool showTestDrive = options.ContainsKey("showTestDrive") ? (bool)options["showTestDrive"] : false;
      bool hideSettings = options.ContainsKey("hideSettings") ? (bool)options["hideSettings"] : false;
      string headerText = options.ContainsKey("headerText") ? (string)options["headerText"] : null;
      bool hideBottom = options.ContainsKey("hideBottom") ? (bool)options["hideBottom"] : false;

      this.eventName = eventName;
      this.onBack = onBack;
      this.onClose = onClose;
      // The field must be set before SetBrand runs, because SetBrand reads this.isDualBrand rather
      // than the local.
      this.isDualBrand = isDualBrand;
      topBar.SetActive(true);
      bottomBar.SetActive(true);
      zenroLioLogo.gameObject.SetActive(showTT);
      SetBrand(headerText);

      // Example: the first Show passes 0, so buttons appear at once; every later Show waits 0.25
      // seconds.
      float delayLength = firstShow ? 0f : 0.25f; // Ensure logos fully transitioned before fading buttons

      this.Invoke(() => {
        backBtn.gameObject.SetActive(onBack != null);
        closeBtn.gameObject.SetActive(onClose != null);
        homeBtn.gameObject.SetActive(!homeDisabled);
        homeBtnDisabled.SetActive(homeDisabled);
        allCardsBtn.gameObject.SetActive(!allCardsDisabled);
        allCardsBtnDisabled.SetActive(allCardsDisabled);
        settingsBtn.gameObject.SetActive(!hideSettings);
        if (showTestDrive)
        {
          // A user with over21 equal to 0 sees the disabled test drive placeholder instead of the
          // button; notifications are hidden whenever test drive is requested.
          bool shouldDisableTestDrive = PlayerModel.userDetails.over21 == 0;
          testDriveBtn.gameObject.SetActive(!shouldDisableTestDrive);
          testDriveBtnDisabled.SetActive(shouldDisableTestDrive);
          notificationsBtn.gameObject.SetActive(false);
        }
        else
        {
          testDriveBtn.gameObject.SetActive(false);
          testDriveBtnDisabled.SetActive(false);
          notificationsBtn.gameObject.SetActive(true);
        }
      }, delayLength);

      // Runs after the SetActive(true) above, so hideBottom overrides it and the bottom bar ends
      // up off.
      bottomBar.gameObject.SetActive(!hideBottom);

      firstShow = false;
    }

    /// <summary>
    /// Clearing the callbacks makes back and close clicks do nothing until the next Show supplies
    /// new ones.
    /// </summary>
    public void Hide()
    {
      topBar.SetActive(false);
      bottomBar.SetActive(false);

      onBack = null;
      onClose = null;
    }

    /// <summary>
    /// Chooses the layout from brand and isDualBrand. For example, dual shows both logos at x -60
    /// and 60, while a single JAGUAR brand centres jaguarLogo at x 0 and fades solnoNorLogo out.
    /// </summary>
    void SetBrand(string headerText)
    {
      bool isJaguar = PlayerModel.brand == Brand.JAGUAR;
      bool showJag = (isDualBrand || isJaguar);
      bool showLR = (isDualBrand || (!isJaguar));
      float animDelay = 0.25f;

      // When both logos are already showing in dual mode, the branding swap below runs without
      // waiting for logo animations.
      if (isDualBrand && (jaguarLogo.gameObject.activeSelf) && (solnoNorLogo.gameObject.activeSelf))
      {
        animDelay = 0f; // If we are already dual, then no need to delay the anim
      }

      // Hides any overlays left from an earlier call; the delayed block re-enables them only when
      // the white top changes.
      topTransition.gameObject.SetActive(false);
      bottomTransition.gameObject.SetActive(false);

      // A non-empty header text takes priority over the logos, which are switched off at once
      // without a fade.
      if ((headerText != null) && (headerText != ""))
      {
        jaguarLogo.gameObject.SetActive(false);
        solnoNorLogo.gameObject.SetActive(false);
        header.gameObject.SetActive(true);
        header.text = headerText;
      }
      else if (showJag && showLR)
      {
        header.gameObject.SetActive(false);
        // Stops tweens already running on the logo image, such as a pending fade-out whose
        // completion would deactivate it after it is shown again.
        jaguarLogo.DOKill();
        jaguarLogo.transform.DOLocalMoveX(-60f, 0.5f);
        solnoNorLogo.DOKill();
        solnoNorLogo.transform.DOLocalMoveX(60f, 0.5f);
        if (!jaguarLogo.gameObject.activeSelf)
        {
          jaguarLogo.gameObject.SetActive(true);
          jaguarLogo.DOFade(1f, 0.2f);
        }
        if (!solnoNorLogo.gameObject.activeSelf)
        {
          solnoNorLogo.gameObject.SetActive(true);
          solnoNorLogo.DOFade(1f, 0.2f);
        }
      }
      else if (showJag && !showLR)
      {
        header.gameObject.SetActive(false);
        jaguarLogo.DOKill();
        jaguarLogo.transform.DOLocalMoveX(0f, 0.5f);
        if (!jaguarLogo.gameObject.activeSelf)
        {
          jaguarLogo.gameObject.SetActive(true);
          // Alpha is reset to 0 so the newly enabled logo fades in from transparent rather than
          // popping in.
          jaguarLogo.color = new UnityEngine.Color32(255, 255, 255, 0);
          jaguarLogo.DOFade(1f, 0.2f);
        }
        if (solnoNorLogo.gameObject.activeSelf)
        {
          solnoNorLogo.gameObject.SetActive(true);
          // The logo stays active through the fade and is deactivated only when the tween
          // completes.
          solnoNorLogo.DOFade(0f, 0.2f).OnComplete(() => {
            solnoNorLogo.gameObject.SetActive(false);
          });
        }
      }
      else if (!showJag && showLR)
      {
        header.gameObject.SetActive(false);
        solnoNorLogo.DOKill();
        solnoNorLogo.transform.DOLocalMoveX(0f, 0.5f);
        if (!solnoNorLogo.gameObject.activeSelf)
        {
          solnoNorLogo.gameObject.SetActive(true);
          solnoNorLogo.color = new UnityEngine.Color32(255, 255, 255, 0);
          solnoNorLogo.DOFade(1f, 0.2f);
        }
        if (jaguarLogo.gameObject.activeSelf)
        {
          jaguarLogo.gameObject.SetActive(true);
          jaguarLogo.DOFade(0f, 0.2f).OnComplete(() => {
            jaguarLogo.gameObject.SetActive(false);
          });
        }
      }
      else
      {
        header.gameObject.SetActive(false);
        if (jaguarLogo.gameObject.activeSelf)
        {
          jaguarLogo.gameObject.SetActive(true);
          jaguarLogo.DOFade(0f, 0.2f).OnComplete(() => {
            solnoNorLogo.gameObject.SetActive(false);
          });
        }
        if (solnoNorLogo.gameObject.activeSelf)
        {
          solnoNorLogo.gameObject.SetActive(true);
          solnoNorLogo.DOFade(0f, 0.2f).OnComplete(() => {
            solnoNorLogo.gameObject.SetActive(false);
          });
        }
      }

      // Runs after animDelay so the branding lists change once the logo tweens are under way; null
      // list entries are skipped.
      this.Invoke(() => {
        // Recorded before the lists are toggled, to detect whether this swap turned the white top
        // on or off.
        bool oldUsingWhiteTop = whiteTop.gameObject.activeSelf;
        bool showJaguarBrandings = ((!isDualBrand) && isJaguar);
        bool showSolnoNorBrandings = ((!isDualBrand) && (!isJaguar));
        foreach (GameObject obj in jaguarBrandings)
        {
          if (obj != null)
          {
            obj.SetActive(showJaguarBrandings);
          }
        }
        
        foreach (GameObject obj in solnoNorBrandings)
        {
          if (obj != null)
          {
            obj.SetActive(showSolnoNorBrandings);
          }
        }
        
        foreach (GameObject obj in dualBrandings)
        {
          if (obj != null)
          {
            obj.SetActive(isDualBrand);
          }
        }
        
        if (oldUsingWhiteTop != whiteTop.gameObject.activeSelf)
        {
          topTransition.gameObject.SetActive(true);
          bottomTransition.gameObject.SetActive(true);
          // A single JAGUAR brand gets a half-transparent white flash (alpha 128 of 255); dual or
          // the other brand gets half-transparent black; both fade out over 0.2 seconds and then
          // deactivate.
          topTransition.color = (isJaguar && !isDualBrand) ? new UnityEngine.Color32(255, 255, 255, 128) : new UnityEngine.Color32(0, 0, 0, 128);
          bottomTransition.color = (isJaguar && !isDualBrand) ? new UnityEngine.Color32(255, 255, 255, 128) : new UnityEngine.Color32(0, 0, 0, 128);
          topTransition.DOFade(0f, 0.2f).OnComplete(() => {
            topTransition.gameObject.SetActive(false);
          });
          bottomTransition.DOFade(0f, 0.2f).OnComplete(() => {
            bottomTransition.gameObject.SetActive(false);
          });
        }
      }, animDelay); // Delay brand show so the logo animations can transition

      currentBrand = PlayerModel.brand;
    }

    /// <summary>
    /// Invokes the callback given to the last Show; after Hide or a Show without one, the click
    /// does nothing.
    /// </summary>
    void OnBackClick()
    {
      if (onBack != null)
      {
        onBack();
      }
    }

    void OnCloseClick()
    {
      if (onClose != null)
      {
        onClose();
      }
    }

    void OnAllCardsClick()
    {
      EndGame();
      // The current screen is hidden before the target is shown; the event name comes from the
      // last Show call.
      EventManager.TriggerEvent(eventName, NavMethod.Hide);
      EventManager.TriggerEvent("MyCards", NavMethod.Show);
    }

    void OnHomeClick()
    {
      EndGame();
      // Home uses the back-navigation variants for both the hide and the show.
      EventManager.TriggerEvent(eventName, NavMethod.HideOnBack);
      EventManager.TriggerEvent("BrandSelect", NavMethod.ShowOnBack);
    }

    void OnNotificationsClick()
    {
      EndGame();
      EventManager.TriggerEvent(eventName, NavMethod.Hide);
      EventManager.TriggerEvent("Notifications", NavMethod.Show);
    }

    /// <summary>
    /// Sets the static page type before triggering the show, so BookATestDriveUI can read it when
    /// it opens.
    /// </summary>
    void OnTestDrive()
    {
      EndGame();
      BookATestDriveUI.pageType = BookATestDriveUI.PageType.BookTestDrive;
      EventManager.TriggerEvent(eventName, NavMethod.Hide);
      EventManager.TriggerEvent("BookATestDrive", NavMethod.Show);
    }

    void OnSettingsClick()
    {
      AudioManager.instance.PlaySfx("StB_VEH_Jaguar_F-Type_Door_Locking_Mech_V2");
      // Settings opens over the current screen without hiding it; the stored event name is passed
      // along through SettingsUI.currentEventName.
      SettingsUI.currentEventName = eventName;
      EventManager.TriggerEvent("Settings", NavMethod.Show);
    }

    /// <summary>
    /// Sends the end request with empty success and failure callbacks and clears
    /// MultiplayerModel.game straight away, so navigation goes ahead whatever the response.
    /// </summary>
    void EndGame()
    {
      if (MultiplayerModel.game == null) return;
      FindObjectOfType<ZenroLioService>().EndGame(
        MultiplayerModel.game.id,
        delegate(MPGameResponseVO response)
        {
        },
        delegate(ServiceRequest request)
        {
        }
      );
      MultiplayerModel.game = null;
    }
  }
}
