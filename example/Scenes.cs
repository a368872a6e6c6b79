using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part of the project's two scenes: how "Main" and "Game" are built when loaded.
/// </summary>
public static class Scenes
{
    public static void Register(string timeServer)
    {
        SceneManager.Register("Main", () =>
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("GoogleAnalytics") { tag = "GoogleAnalytics" }.AddComponent<GoogleAnalyticsV4>();
            new GameObject("Init_Menu").AddComponent<Init_Menu>().timeServer = timeServer;
        });
        SceneManager.Register("Game", () =>
        {
            new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            new GameObject("Init_Game").AddComponent<Init_Game>();
        });
    }
}
