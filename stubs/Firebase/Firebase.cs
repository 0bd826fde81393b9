// Stand-in for Firebase (FirebaseApp, Firebase.Messaging): a push service that is always available,
// hands out a made-up token and prints topic subscriptions.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase {
  public enum DependencyStatus { Available, UnavailableOther }

  public sealed class FirebaseApp {
    /// <summary>
    /// Answers Available at once. Called on the frame loop; it readies the messaging that raises
    /// TokenReceived there.
    /// </summary>
    public static Task<DependencyStatus> CheckAndFixDependenciesAsync() {
      Messaging.FirebaseMessaging.Start();
      return Task.FromResult( DependencyStatus.Available );
    }
  }
}

namespace Firebase.Messaging {
  public sealed class TokenReceivedEventArgs : EventArgs {
    public string Token { get; private set; }

    public TokenReceivedEventArgs( string token ) {
      Token = token;
    }
  }

  public sealed class MessageReceivedEventArgs : EventArgs { }

  public static class FirebaseMessaging {
    static readonly string token = Guid.NewGuid().ToString( "N" );
    static bool tokenSent;
    static Pump pump;

    /// <summary>
    /// Raised once with the device's token, on the first frame after a handler is attached.
    /// </summary>
    public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

    /// <summary>
    /// Never raised: no message arrives.
    /// </summary>
    public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

    public static Task Subscribe( string topic ) {
      Host.Output( "Subscribe: " + topic );
      return Task.CompletedTask;
    }

    public static Task Unsubscribe( string topic ) {
      Host.Output( "Unsubscribe: " + topic );
      return Task.CompletedTask;
    }

    internal static void Start() {
      if( pump == null ) pump = new GameObject( "[Firebase]" ).AddComponent<Pump>();
    }

    /// <summary>
    /// Raises TokenReceived on the frame loop, since handlers may be attached off it.
    /// </summary>
    sealed class Pump : MonoBehaviour {
      void Update() {
        EventHandler<TokenReceivedEventArgs> handler = TokenReceived;
        if( tokenSent || handler == null ) return;
        tokenSent = true;
        handler( null, new TokenReceivedEventArgs( token ) );
      }
    }
  }
}
