using DigitalRubyShared;
using UnityEngine;
using ZenroLio;

namespace ZenroLio.Example
{
    /// <summary>
    /// The host's part: the scene Unity would load, holding Main and the objects the game finds
    /// with FindObjectOfType. Objects are built inactive, as a loading scene is, then woken.
    /// </summary>
    public static class Scene
    {
        public static void Build(string serverUrl)
        {
            ServiceModel.Instance.url = serverUrl;

            var background = Add("InGameBackground", typeof(InGameBackground));
            Host.Wire(background);

            var pool = Add("CardPool", typeof(CanvasGroup), typeof(CardPool));
            // Spare cards wait off camera: the pool is see-through, so only dealt cards show.
            pool.GetComponent<CanvasGroup>().alpha = 0;
            pool.GetComponent<CardPool>().cardPrefab = Resources.Load<GameObject>("Prefabs/Elements/Card");
            pool.GetComponent<CardPool>().totalCards = 30;

            var camera = Add("Main Camera", typeof(Camera), typeof(GameCamera3D));
            camera.tag = "MainCamera";

            // The camera rides on the rig that frames the decks.
            var rig = Add("DeckCameraControl", typeof(DeckCameraControl));
            camera.transform.SetParent(rig.transform, false);

            var objects = new[]
            {
                camera,
                Add("ZenroLioService", typeof(ZenroLioService)),
                Add("AudioManager", typeof(AudioSource), typeof(AudioManager)),
                Add("ZenroLioGame", typeof(ZenroLioGame)),
                rig,
                // Each player's deck where the match screen's camera frames that side (x -68 and 264).
                Deck(0, -68), Deck(1, 264), Deck(-1, 0),
                pool,
                background,
                Add("BackgroundPlane", typeof(BackgroundPlane)),
                Add("NotificationManager", typeof(NotificationManager)),
                Add("UserRegistration", typeof(UserRegistration)),
                Add("UserLogin", typeof(UserLogin)),
                Add("FacebookService", typeof(FacebookService)),
                Add("FingersScript", typeof(FingersScript)),
            };

            var canvas = Add("Canvas", typeof(Canvas), typeof(Main));
            var main = canvas.GetComponent<Main>();
            main.menusSafeZone = new GameObject("MenusSafeZone");
            main.menusSafeZone.transform.SetParent(canvas.transform, false);
            main.overlaysSafeZone = new GameObject("OverlaysSafeZone");
            main.overlaysSafeZone.transform.SetParent(canvas.transform, false);

            // Woken before the canvas, so Main.Awake finds the service when it builds the menus.
            foreach (var go in objects)
            {
                go.SetActive(true);
            }
            canvas.SetActive(true);
        }

        static GameObject Add(string name, params System.Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        static GameObject Deck(int playerNum, float x)
        {
            var go = Add("CardDeck3D " + playerNum, typeof(CardDeck3D));
            go.transform.localPosition = new Vector3(x, 0, 0);
            go.GetComponent<CardDeck3D>().playerNum = playerNum;
            return go;
        }
    }
}
