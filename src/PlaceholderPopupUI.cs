/*
 * Displays a one-button message popup raised through the "PlaceholderPopup" event, with its
 * subject and body taken from that event. The event's callback is kept until OK is pressed. OK
 * then hides the popup and runs the callback if one was given.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Dorromex.Messaging;
using Dorromex.ExtensionMethods;

namespace ZenroLio{
    public class PlaceholderPopupUI : Menu {

        public TextMeshProUGUI subjectLabel;
        public TextMeshProUGUI bodyLabel;

        public Button okBtn;

        PlaceholderPopupEvent.OnComplete onComplete;
        //
        // Unity methods
        //
        public override void Awake()
        {
            base.Awake();

            EventManager.StartListening<PlaceholderPopupEvent>("PlaceholderPopup", OnPlaceholderPopup);
            
            screenName = null;
        }

        public void OnPlaceholderPopup(PlaceholderPopupEvent placeholderPopupEvent){
            subjectLabel.text = placeholderPopupEvent.subject;
            bodyLabel.text = placeholderPopupEvent.body;

            // A later event that arrives before OK overwrites this, so only the newest popup's
            // callback runs.
            this.onComplete = placeholderPopupEvent.onComplete;
                        
            AddListeners();
            ShowImmediately();
        }

        //
        // Public methods
        //
        public void AddListeners(){
            // Two popups shown before OK still attach OnOkClick once.
            okBtn.onClick.AddListenerOnce(OnOkClick);
            // The blip plays on each show, because AddListeners runs once per event.
            AudioManager.instance.PlaySfx("dustyroom_multimedia_simple_select_blip");
        }
        
        public void RemoveListeners(){
            okBtn.onClick.RemoveListener(OnOkClick);
        }

        private void OnOkClick(){
            RemoveListeners();
            // The popup hides before the callback runs, so a callback that raises another popup,
            // such as a retry that fails again, shows it instead of having it hidden by this call.
            HideImmediately();

            if(this.onComplete != null){
                this.onComplete();
            }
        }
    }
}
