// Stand-in for UnityEngine.SceneManagement (Unity engine is not available here).
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = EngineHost.s_sceneName };

        public static void LoadScene(string sceneName) => EngineHost.s_pendingScene = sceneName;
    }
}
