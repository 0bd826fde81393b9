/*
 * Fills a reusable card detail panel from a Card and turns its action buttons into navigation.
 * Populate styles the panel for one of two brand values and swaps in an unlock hint with a lowered
 * title when the card is locked. It then sets the bio, picks the action button from the user's age
 * flag and the card's cta code, and wires the buttons. Each button handler reads the card stored
 * by the last Populate and writes the request type, brand and model into static fields on
 * BookATestDriveUI. It then swaps the cards screen for the booking screen, so Populate must run
 * before any button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dorromex.ExtensionMethods;
using DG.Tweening;
using Dorromex.Maths;
using Dorromex.Mobile;
using Dorromex.Messaging;


namespace ZenroLio {
    /// <summary>
    /// Backing, both title labels and both engine labels are used without null checks inside their
    /// brand branches; every other view field is checked and may be left unassigned.
    /// </summary>
    public class VehicleDescriptionUI : MonoBehaviour {
        public Image brandIcon_Jaguar;
        public Image brandIcon_Rover;
        public TextMeshProUGUI modelJaguar;
        public TextMeshProUGUI modelSolnonor;
        public TextMeshProUGUI engineDescriptionText_Jaguar;
        public TextMeshProUGUI engineDescriptionText_Rover;
        public Image backing;
        public Image cardBacking;

        public TextMeshProUGUI aboutText_jaguar;
        public TextMeshProUGUI aboutText_rover;
        public TextMeshProUGUI carDescription;

        public GameObject brochureBtn;
        public GameObject testDriveBtn;
        public GameObject keepMeInformedBtn;

        public Image curvedRectangleBack;

        public Image screenshot_jag;
        public Image screenshot_rover;
  

        /// <summary>
        /// Card from the most recent Populate call; the three button handlers read its brand and
        /// model, so it is null until Populate has run once.
        /// </summary>
        private Card thisCard;


        public TextMeshProUGUI lockedText;
        public Button jaguarSTTBtn;
        public Button solnonorSTTBtn;
        const string imagePath = "FinalSprites/";

        public GameObject jaguarLockedBackground;
        public GameObject solnonorLockedBackground;

        /// <summary>
        /// Rest y positions of the two title labels, read once from their RectTransforms; zero
        /// means not yet read.
        /// </summary>
        private float originalModelJaguarY;
        private float originalModelSolnonorY;

        public void Populate(Card card){
            // Captured before any locked-card offset is applied, so later locked cards subtract
            // from the rest position instead of a shifted one and repeated calls don't drift.
            if (originalModelJaguarY == 0) {
                originalModelJaguarY = modelJaguar.GetComponent<RectTransform>().anchoredPosition.y;
            }
            if (originalModelSolnonorY == 0) {
                originalModelSolnonorY = modelSolnonor.GetComponent<RectTransform>().anchoredPosition.y;
            }

            thisCard = card;

            // Both engine labels get the same text whatever the brand; the switch below only
            // decides which of them is visible.
            if(engineDescriptionText_Jaguar != null) engineDescriptionText_Jaguar.text = card.vo.engineDesc.ToUpper();
            if(engineDescriptionText_Rover != null) engineDescriptionText_Rover.text = card.vo.engineDesc.ToUpper();
            // Only "jaguar" and "solnonor" are styled. Any other brand leaves the previous card's
            // visuals in place, though the bio and buttons below still update.
            switch(card.vo.brand){
                  // First brand case: a dark (30,30,30) backing with white title, engine and
                  // description text, plus this brand's icon, about text and screenshot.
                  case "jaguar":
                    if(engineDescriptionText_Rover != null) engineDescriptionText_Rover.gameObject.SetActive(false);
                    if(engineDescriptionText_Jaguar != null) engineDescriptionText_Jaguar.gameObject.SetActive(true);

                        backing.color = new Color32(30,30,30,255);

                        engineDescriptionText_Jaguar.color = Color.white;

                        // Exactly one of the two title labels is active at a time, which is why
                        // each brand branch hides the other one.
                        modelJaguar.gameObject.SetActive(true);
                        modelSolnonor.gameObject.SetActive(false);

                        modelJaguar.color = Color.white;
                        modelJaguar.text = card.vo.model.ToUpper();
                        // These comparisons use the upper-cased model, so data in any letter case
                        // matches, and the two long names get a manual line break.
                        if(card.vo.model.ToUpper() == "F-TYPE COUPE R-DYNAMIC"){
                                    modelJaguar.text = "F-TYPE COUPE\nR-DYNAMIC";
                        }else if(card.vo.model.ToUpper() == "LIGHTWEIGHT E-TYPE"){
                                    modelJaguar.text = "LIGHTWEIGHT\nE-TYPE";
                        }

            // This check compares the raw, case-sensitive model and writes it back in its mixed
            // case, undoing the ToUpper above for that one model; a differently cased copy of the
            // name stays upper-cased.
            if(card.vo.model == "I-PACE eTROPHY"){
              modelJaguar.text = "I-PACE eTROPHY";
            }

                        if(brandIcon_Jaguar != null) brandIcon_Jaguar.gameObject.SetActive(true);
                        if(brandIcon_Rover != null) brandIcon_Rover.gameObject.SetActive(false);

                        if(carDescription != null) carDescription.color = Color.white;

                        if(cardBacking != null) cardBacking.color = Color.white;
                        if(curvedRectangleBack != null) curvedRectangleBack.color = new Color32(30,30,30,255);
                        if(carDescription != null) carDescription.color = Color.white;
                    
                        if(aboutText_rover != null) aboutText_rover.gameObject.SetActive(false);
                        if(aboutText_jaguar != null) aboutText_jaguar.gameObject.SetActive(true);



                        if(screenshot_rover != null) screenshot_rover.gameObject.SetActive(false);
                        if(screenshot_jag != null) screenshot_jag.gameObject.SetActive(true);

                        // A locked card replaces the title with a fixed heading, blanks the engine
                        // text and writes an unlock hint to lockedText and carDescription,
                        // whichever of them exist.
                        if (card.vo.locked) {
                            modelJaguar.text = "SUPER TOP TRUMP";
                            engineDescriptionText_Jaguar.text = "";
                            string lockedTextString = "To unlock this Super Top Trump simply scan the special ";
                            // The brand word is added before the model name except for one model
                            // whose stored name already starts with that word, which avoids
                            // doubling it.
                            if (card.vo.model != "Jaguar C-X75 Concept") {
                                lockedTextString += "Jaguar ";
                            }
                            lockedTextString += card.vo.model;
                            lockedTextString += " QR code at one of our stands.";
                            if (lockedText != null) {
                                lockedText.text = lockedTextString;
                            }
                            if (carDescription != null) {
                                carDescription.text = lockedTextString;
                            }
                            RectTransform modelJaguarrectTransform = modelJaguar.GetComponent<RectTransform>();
                            // The drop depends on whether the panel has a lockedText label. With a
                            // rest y of 10, the title lands at 10 - 3.58 = 6.42 with one, or 10 -
                            // 0.4 = 9.6 without.
                            float yOffset = lockedText != null ? 3.58f : 0.4f;
                            modelJaguarrectTransform.anchoredPosition = new Vector2(modelJaguarrectTransform.anchoredPosition.x, originalModelJaguarY - yOffset);
                            // Only this brand's unlock button and locked background show; the
                            // other brand's pair is hidden so nothing carries over from a previous
                            // card.
                            if (jaguarSTTBtn != null) {
                                jaguarSTTBtn.gameObject.SetActive(true);
                            }
                            if (solnonorSTTBtn != null) {
                                solnonorSTTBtn.gameObject.SetActive(false);
                            }

                            if (jaguarLockedBackground != null) {
                                jaguarLockedBackground.SetActive(true);
                            }
                            if (solnonorLockedBackground != null) {
                                solnonorLockedBackground.SetActive(false);
                            }
                        }
                        else {
                            // Unlocked cards put the title back at its rest y, undoing any drop
                            // left by an earlier locked card on this reused panel, and hide both
                            // unlock buttons and both locked backgrounds.
                            RectTransform modelJaguarrectTransform = modelJaguar.GetComponent<RectTransform>();
                            modelJaguarrectTransform.anchoredPosition = new Vector2(modelJaguarrectTransform.anchoredPosition.x, originalModelJaguarY);
                            if (jaguarSTTBtn != null) {
                                jaguarSTTBtn.gameObject.SetActive(false);
                            }
                            if (solnonorSTTBtn != null) {
                                solnonorSTTBtn.gameObject.SetActive(false);
                            }
                            if (jaguarLockedBackground != null) {
                                jaguarLockedBackground.SetActive(false);
                            }
                            if (solnonorLockedBackground != null) {
                                solnonorLockedBackground.SetActive(false);
                            }
                        }
                    break;
                // Second case, with the reverse scheme: a white backing with dark (30,30,30) title
                // and engine text, a light grey (233,233,233) rounded back, and this brand's icon,
                // about text and screenshot.
                case "solnonor":
                    if(engineDescriptionText_Rover != null) engineDescriptionText_Rover.gameObject.SetActive(true);
                    if(engineDescriptionText_Jaguar != null) engineDescriptionText_Jaguar.gameObject.SetActive(false);

                        backing.color = Color.white;

                        engineDescriptionText_Rover.color = new Color32(30,30,30,255);

                        // Hides the first brand's title so this brand's title, which has its own
                        // rest y, is the only one visible.
                        modelJaguar.gameObject.SetActive(false);
                        modelSolnonor.gameObject.SetActive(true);

                        modelSolnonor.color = new Color32(30,30,30,255);
                        modelSolnonor.text = card.vo.model.ToUpper();

                        // Only this model gets a forced line break on the solnonor side.
                        if(card.vo.model.ToUpper() == "RANGE ROVER VELAR R-DYNAMIC"){
                                    modelSolnonor.text = "RANGE ROVER VELAR\nR-DYNAMIC";
                        }

                        if(brandIcon_Jaguar != null) brandIcon_Jaguar.gameObject.SetActive(false);
                        if(brandIcon_Rover != null) brandIcon_Rover.gameObject.SetActive(true);

                        if(carDescription != null) carDescription.color = new Color32(30,30,30,255);

                        if(cardBacking != null) cardBacking.color = Color.white;
                        if(curvedRectangleBack != null) curvedRectangleBack.color = new Color32(233,233,233,255);
                        if(carDescription != null) carDescription.color = Color.black;
                    
                        if(aboutText_jaguar != null) aboutText_jaguar.gameObject.SetActive(false);
                        if(aboutText_rover != null) aboutText_rover.gameObject.SetActive(true);

                        if(screenshot_jag != null) screenshot_jag.gameObject.SetActive(false);
                        if(screenshot_rover != null) screenshot_rover.gameObject.SetActive(true);

                        // Same locked treatment as the jaguar branch, but with no brand word in
                        // the hint and with the solnonor STT button and background shown instead.
                        if (card.vo.locked) {
                            modelSolnonor.text = "SUPER TOP TRUMP";
                            engineDescriptionText_Rover.text = "";
                            string lockedTextString = "To unlock this Super Top Trump simply scan the special ";

                            lockedTextString += card.vo.model;
                            lockedTextString += " QR code at one of our stands.";
                            if (lockedText != null) {
                                lockedText.text = lockedTextString;
                            }
                            if (carDescription != null) {
                                carDescription.text = lockedTextString;
                            }
                        RectTransform modelSolnonorrectTransform = modelSolnonor.GetComponent<RectTransform>();
                        // The solnonor offsets differ from the jaguar ones: 2.24 with lockedText
                        // and 2.64 without.
                        float yOffset = lockedText != null ? 2.24f : 2.64f;
                            // Same rest-relative placement as the first brand: a rest y of 10
                            // becomes 7.76 with lockedText present and 7.36 without.
                            modelSolnonorrectTransform.anchoredPosition = new Vector2(modelSolnonorrectTransform.anchoredPosition.x, originalModelSolnonorY - yOffset);
                            if (jaguarSTTBtn != null) {
                                jaguarSTTBtn.gameObject.SetActive(false);
                            }
                            if (solnonorSTTBtn != null) {
                                solnonorSTTBtn.gameObject.SetActive(true);
                            }
                            if (jaguarLockedBackground != null) {
                                jaguarLockedBackground.SetActive(false);
                            }
                            if (solnonorLockedBackground != null) {
                                solnonorLockedBackground.SetActive(true);
                            }
                        }
                        else {
                            // Mirrors the first brand's unlocked reset, using this brand's title
                            // label.
                            RectTransform modelSolnonorrectTransform = modelSolnonor.GetComponent<RectTransform>();
                            modelSolnonorrectTransform.anchoredPosition = new Vector2(modelSolnonorrectTransform.anchoredPosition.x, originalModelSolnonorY);
                            if (jaguarSTTBtn != null) {
                                jaguarSTTBtn.gameObject.SetActive(false);
                            }
                            if (solnonorSTTBtn != null) {
                                solnonorSTTBtn.gameObject.SetActive(false);
                            }
                            if (jaguarLockedBackground != null) {
                                jaguarLockedBackground.SetActive(false);
                            }
                            if (solnonorLockedBackground != null) {
                                solnonorLockedBackground.SetActive(false);
                            }
                        }
                    break;
            }

            // Locked cards keep the unlock hint written above instead of the bio. For a brand
            // outside both cases no hint is written, so a locked card there leaves the previous
            // text in place.
            if (carDescription != null && !card.vo.locked) {
                carDescription.text = card.vo.bio;
            }

            // Action buttons appear only for an unlocked card and a user whose over21 is 1; a null
            // userDetails or any other over21 value hides all three. Within that, cta "b", "t" and
            // "k" show the brochure, test drive and keep-informed button respectively. An empty
            // cta shows none, and any other code leaves the three buttons as they were.
            if (PlayerModel.userDetails != null && PlayerModel.userDetails.over21 == 1 && !card.vo.locked) {
                if (card.vo.cta == "b") {
                    if (brochureBtn != null) brochureBtn.SetActive(true);
                    if (testDriveBtn != null) testDriveBtn.SetActive(false);
                    if (keepMeInformedBtn != null) keepMeInformedBtn.SetActive(false);
                }else if (card.vo.cta == "t") {
                    if (brochureBtn != null) brochureBtn.SetActive(false);
                    if (testDriveBtn != null) testDriveBtn.SetActive(true);
                    if (keepMeInformedBtn != null) keepMeInformedBtn.SetActive(false);
                }else if (card.vo.cta == "k") {
                    if (brochureBtn != null) brochureBtn.SetActive(false);
                    if (testDriveBtn != null) testDriveBtn.SetActive(false);
                    if (keepMeInformedBtn != null) keepMeInformedBtn.SetActive(true);
                }else if (card.vo.cta == "") {
                    if (brochureBtn != null) brochureBtn.SetActive(false);
                    if (testDriveBtn != null) testDriveBtn.SetActive(false);
                    if (keepMeInformedBtn != null) keepMeInformedBtn.SetActive(false);
                }
            }else {
                if (brochureBtn != null) brochureBtn.SetActive(false);
                if (testDriveBtn != null) testDriveBtn.SetActive(false);
                if (keepMeInformedBtn != null) keepMeInformedBtn.SetActive(false);
            }

            // Listeners are wired for every assigned button on each call, whether or not that
            // button was just shown.
            AddListeners();
        }

        /// <summary>
        /// Each button is held as a GameObject, so its Button component is fetched on every call.
        /// An assigned object without a Button component makes onClick fail here with a null
        /// reference.
        /// </summary>
        public void AddListeners() {
            if (testDriveBtn != null) {
                testDriveBtn.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListenerOnce(OnTestDrive);
            }

            if (brochureBtn != null) {
                brochureBtn.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListenerOnce(OnBrochure);
            }

            if (keepMeInformedBtn != null) {
                keepMeInformedBtn.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListenerOnce(OnKeepMeInformed);
            }
        }

        /// <summary>
        /// Removes exactly the handlers AddListeners adds, for each button that is assigned.
        /// </summary>
        public void RemoveListeners() {
            if (testDriveBtn != null) {
                testDriveBtn.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(OnTestDrive);
            }

            if (brochureBtn != null) {
                brochureBtn.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(OnBrochure);
            }

            if (keepMeInformedBtn != null) {
                keepMeInformedBtn.gameObject.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(OnKeepMeInformed);
            }
        }

        /// <summary>
        /// The static page type, brand and model are written before the events fire, then the cards
        /// screen is hidden and the booking screen shown. thisCard must already be set, or reading
        /// its vo throws.
        /// </summary>
        void OnTestDrive() { // Book a Test Drive
            BookATestDriveUI.pageType = BookATestDriveUI.PageType.BookTestDrive;

            BookATestDriveUI.selectedBrand = thisCard.vo.brand;
            BookATestDriveUI.requestSelectedModel = thisCard.vo.model;
            EventManager.TriggerEvent<NavMethod>("MyCards", NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("BookATestDriveFromCard", NavMethod.Show);
        }

       /// <summary>
       /// Same hand-off as OnTestDrive, with the brochure page type.
       /// </summary>
       void OnBrochure() { // Request a Brochure
            BookATestDriveUI.pageType = BookATestDriveUI.PageType.RequestBrochure;

            BookATestDriveUI.selectedBrand = thisCard.vo.brand;
            BookATestDriveUI.requestSelectedModel = thisCard.vo.model;
            EventManager.TriggerEvent<NavMethod>("MyCards", NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("BookATestDriveFromCard", NavMethod.Show);

        }

       /// <summary>
       /// Same hand-off again, with the keep-informed page type.
       /// </summary>
       void OnKeepMeInformed() {
            BookATestDriveUI.pageType = BookATestDriveUI.PageType.KeepMeInformed;

            BookATestDriveUI.selectedBrand = thisCard.vo.brand;
            BookATestDriveUI.requestSelectedModel = thisCard.vo.model;

            EventManager.TriggerEvent<NavMethod>("MyCards", NavMethod.Hide);
            EventManager.TriggerEvent<NavMethod>("BookATestDriveFromCard", NavMethod.Show);
        }
  

    }
}
