// Stand-in for the Unity engine's SceneManager: loading a scene runs the builder the host registered for it.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal Scene(string name, int index) { this.name = name; buildIndex = index; }
        public string name { get; }
        public int buildIndex { get; }
        public bool IsValid() => buildIndex >= 0;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(EngineLoop.ActiveSceneName, EngineLoop.ActiveSceneIndex);
        public static int sceneCountInBuildSettings => EngineLoop.SceneCount;

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => EngineLoop.RequestLoad(EngineLoop.SceneIndex(sceneBuildIndex), mode, null);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EngineLoop.RequestLoad(EngineLoop.SceneIndex(sceneName), mode, null);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineLoop.RequestLoad(EngineLoop.SceneIndex(sceneBuildIndex), mode, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineLoop.RequestLoad(EngineLoop.SceneIndex(sceneName), mode, op);
            return op;
        }
    }
}
