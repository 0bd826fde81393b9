/*
 * Switches a UI toggle between on and off by recoloring its background and label, setting the
 * label text, and sliding the circle and label sideways over 0.2 seconds with DOTween. Toggle
 * flips the state and SetToggled sets it, and both then redraw; Awake draws the starting value of
 * on.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

namespace ZenroLio {
    public class ToggleUI : MonoBehaviour{

        public bool on = true;
        public Image background;
        public Image circle;
        public TextMeshProUGUI label;

        public void Awake()
        {
            SetToggleState();
        }

        public void Toggle()
        {
            on = !on;
            SetToggleState();
        }
        public void SetToggled( bool on )
        {
            this.on = on;
            SetToggleState();
        }

        private void SetToggleState()
        {
            // With no label assigned, nothing is redrawn, not even the background or the circle.
            if( label == null ){ return; }
            // The on and off states use mirrored positions: the circle goes to 39.6 when on and
            // -39.6 when off.
            if( on == true )
            {
                background.color = new Color32( 30,30,30, 255 );
                label.color = new Color32( 255,255,255, 255 );
                label.text = "ON";
                ( (RectTransform)circle.transform ).DOAnchorPosX( 39.6f, 0.2f );
                ( (RectTransform)label.transform ).DOAnchorPosX( -22f, 0.2f );
            }
            else
            {
                background.color = new Color32( 233,233,233, 255 );
                label.color = new Color32( 30,30,30, 255 );
                label.text = "OFF";
                ( (RectTransform)circle.transform ).DOAnchorPosX( -39.6f, 0.2f );
                ( (RectTransform)label.transform ).DOAnchorPosX( 22f, 0.2f );
            }
        }
    }

} // namespace ZenroLio
