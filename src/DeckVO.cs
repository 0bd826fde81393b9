/*
 * Serializable holder that JsonUtility fills; its cards field receives the JSON card list.
 */
using Dorromex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenroLio {
  [Serializable]
  public class DeckVO {
    public List<CardVO> cards;
  }
}
