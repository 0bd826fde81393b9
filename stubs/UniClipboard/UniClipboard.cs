// Stand-in for UniClipboard: copies to the phone's clipboard (GUIUtility.systemCopyBuffer, which prints it).
using UnityEngine;

public static class UniClipboard {
  public static void SetText( string text ) {
    GUIUtility.systemCopyBuffer = text;
  }
}
