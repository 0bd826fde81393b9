namespace ZenroLio
{
    /// <summary>
    /// Data for the game's modal overlays (GameBegin, ConfirmQuit): the two texts shown, a callback
    /// given the user's answer, and whether the overlay is to hide rather than show.
    /// </summary>
    public class GameModalEvent
    {
        public delegate void OnComplete(bool result);

        public string text1;
        public string text2;
        public OnComplete onComplete;
        public bool shouldHide;

        public GameModalEvent(string text1, string text2, OnComplete onComplete, bool shouldHide)
        {
            this.text1 = text1;
            this.text2 = text2;
            this.onComplete = onComplete;
            this.shouldHide = shouldHide;
        }
    }
}
