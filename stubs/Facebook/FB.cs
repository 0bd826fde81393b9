// Stand-in for the Facebook SDK (Facebook.Unity): FB initialises at once and does nothing else.
namespace Facebook.Unity {
  public delegate void InitDelegate();

  public delegate void HideUnityDelegate( bool isUnityShown );

  public static class FB {
    public static bool IsInitialized { get; private set; }

    public static void Init( InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null ) {
      IsInitialized = true;
      onInitComplete?.Invoke();
    }

    public static void ActivateApp() { }
  }
}
