/*
 * One selectable stat row on a card. A click raises selected unless locked or permenantLock is
 * set. Highlight switches the row to the highlight colour with white text, and Reset switches it
 * back to defaultColor with dark text. Reset clears locked but leaves permenantLock.
 */
using DG.Tweening;
using Dorromex.ExtensionMethods;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnitsNetMini;

namespace ZenroLio {
  public class CardValueUI:MonoBehaviour {
    public Color defaultColor;
    public TextMeshProUGUI label;
    public TextMeshProUGUI value;
    public TextMeshProUGUI unit;
    public CardStat stat;
    public UnityEvent selected = new UnityEvent();
    public Button button;
    public Image selectionHighlight;
    public bool locked;
    public int prefixSize = 10;
    public string postfix;
    public string prefix;

    public bool permenantLock;

    public void Start() {
      button.onClick.AddListenerOnce( OnClick );
      Reset();
    }

    private void OnClick() {
      if( locked ) {
        return;
      }

      if( permenantLock ) {
        return;
      }

      selected.Invoke();
    }

    public void Highlight( Color highlightColor ) {
      this.Log( "Stat highlight",highlightColor );
      selectionHighlight.DOColor( highlightColor,0.2f );
      value.color = Color.white;
      label.color = Color.white;
      unit.color = Color.white;
    }

    public void Populate( string lab,string val,CardVO cardVO ) {
      value.text = val;
      label.text = lab;

      // For the DNA row the label depends on the brand, which is lowered before comparing, so any
      // capitalisation of the matched name picks the first label.
      if(lab == "DNA"){
        label.text = cardVO.brand.ToLower() == "jaguar" ? "SPORTS CAR DNA" : "ADVENTURE DNA";
      }
    }

    public void Reset() {
      locked = false;
      selectionHighlight.DOColor( defaultColor,0.1f );
      value.color = new Color32( 30,30,30,255 );
      label.color = new Color32( 30,30,30,255 );
      unit.color = new Color32( 30,30,30,255 );
    }
  }
}
