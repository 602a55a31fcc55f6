// Stand-in for Unity's UnityEngine.SceneManagement: loads run the scene builder the host registered.
namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public static class SceneManager {
    // Loads at the end of the frame.
    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

    public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) {
        EngineStandIn.CheckScene(sceneName);
        EngineStandIn.pendingScene = sceneName;
        return EngineStandIn.pendingOperation = new AsyncOperation();
    }
}
