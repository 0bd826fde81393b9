// Stand-in for EasyMobile (Sharing): the phone's share sheet, which prints what would be shared.
using UnityEngine;

namespace EasyMobile {
  public static class Sharing {
    public static void ShareURL( string url, string subject = "" ) {
      Host.Output( "Share: " + subject + ": " + url );
    }

    public static void ShareText( string text, string subject = "" ) {
      Host.Output( "Share: " + subject + ": " + text );
    }
  }
}
