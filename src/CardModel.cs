/*
 * Empty MonoBehaviour; adding it to a GameObject only marks that object.
 */
using UnityEngine;

namespace ZenroLio {
  public class CardModel : MonoBehaviour {
  }
}
