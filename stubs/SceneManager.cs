// Stand-in for Unity's scene manager (not Unity): Engine holds the scenes that the host registers.
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public int buildIndex;
    public string name;
}

public static class SceneManager
{
    /// <summary>
    /// Takes effect at the end of the frame.
    /// </summary>
    public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    public static void LoadScene(string sceneName) => Engine.pendingScene = Engine.scenes.FindIndex(s => s.name == sceneName);
    public static Scene GetActiveScene() => Engine.activeScene;
}
