// Stand-in for Unity (UnityEngine.SceneManagement): src only imports the namespace; there is one scene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
