// Stand-in for the Unity engine's SceneManager: loading a scene runs the builder the host registered for it.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => EngineLoop.RequestLoad(EngineLoop.SceneIndex(sceneBuildIndex), mode, null);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Async(EngineLoop.SceneIndex(sceneBuildIndex), mode);

        static AsyncOperation Async(int index, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineLoop.RequestLoad(index, mode, op);
            return op;
        }
    }
}
