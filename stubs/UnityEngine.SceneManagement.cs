// Stand-in for UnityEngine.SceneManagement over the build list that the host registers with
// Engine.Scenes; each request is carried out in order at the start of the next frame.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static int sceneCountInBuildSettings { get { return Engine.Scenes.Count; } }

        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.s_activeScene }; }

        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.s_sceneRequests.Add(("load", sceneBuildIndex));
        }

        public static void LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            Engine.s_sceneRequests.Add((mode == LoadSceneMode.Additive ? "add" : "load", sceneBuildIndex));
        }

        public static void UnloadSceneAsync(int sceneBuildIndex)
        {
            Engine.s_sceneRequests.Add(("unload", sceneBuildIndex));
        }
    }
}
