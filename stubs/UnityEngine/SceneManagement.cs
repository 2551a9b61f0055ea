// Stand-in for UnityEngine.SceneManagement: scenes are built by the builders the host registers
// with EngineLoop; a load happens at the start of the next frame, as in Unity.
namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone { get { return true; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return name != null && EngineLoop.loadedScenes.Contains(name); } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.RequestLoad(sceneName, mode == LoadSceneMode.Additive);
        }

        /// <summary>The scene's objects go at the start of the next frame.</summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            EngineLoop.RequestUnload(sceneName);
            return new AsyncOperation();
        }

        public static Scene GetActiveScene() { return new Scene { name = EngineLoop.activeScene }; }

        public static Scene GetSceneByName(string name) { return new Scene { name = name }; }
    }
}
