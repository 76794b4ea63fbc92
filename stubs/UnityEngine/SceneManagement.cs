// Stand-in for the Unity engine: scenes are not written, so each load is of a blank scene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }

        public string name { get; private set; }

    }

    public static class SceneManager
    {
        internal static Scene s_active = new Scene("boot");

        public static Scene GetActiveScene() { return s_active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        // A Single load destroys all that is not DontDestroyOnLoad; the scene arrives on a later frame.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Debug.Log("SceneManager: loading scene " + sceneName + " (" + mode + ")");
            EngineLoop.Defer(() =>
            {
                if (mode == LoadSceneMode.Single)
                {
                    s_active = new Scene(sceneName);
                    foreach (GameObject go in GameObject.s_all.ToArray())
                        if (go.transform.m_parent == null && !go.m_keep && !go.m_asset) EngineLoop.DestroyNow(go);
                }
                op.Complete();
            });
            return op;
        }
    }
}
