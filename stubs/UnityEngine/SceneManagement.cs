// Stand-in for Unity's SceneManager and Scene (UnityEngine.SceneManagement): a scene load happens at the end of the frame (Engine.Step).
namespace UnityEngine.SceneManagement;

public struct Scene
{
    public string name { get; set; }
}

public static class SceneManager
{
    public static Scene GetActiveScene() => new Scene { name = Engine.SceneName };

    // Loaded at the end of the frame; a later call in the same frame wins.
    public static void LoadScene(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
        {
            Debug.LogError("Cannot load scene: invalid scene name");
            return;
        }
        Engine.pendingScene = sceneName;
    }
}
