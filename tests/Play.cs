/*
 * Static helper that all test classes share. On first use it redirects Console into output and
 * starts a local HTTP server that answers every request with an empty response. Its methods start
 * scenes, click, press Back and read texts and the top message. Each one runs the engine briefly
 * so the scene settles before a test asserts.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the scenes as the example does, with a time server on this machine, and plays the player's
/// part; what the program prints is collected in output.
/// </summary>
static class Play
{
    public static StringWriter output = new StringWriter();
    /// <summary>
    /// Runs once, the first time Play is used, which is also when the Console output starts being
    /// collected.
    /// </summary>
    static string timeServer = StartTimeServer();

    static string StartTimeServer()
    {
        Console.SetOut(output);
        // Port 0 lets the system choose a free port. The probe is stopped so that HttpListener can
        // bind that same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var address = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        var server = new HttpListener();
        server.Prefixes.Add(address);
        server.Start();
        // Closes each incoming request's response at once, in an endless loop on a pool thread.
        Task.Run(() => { while (true) server.GetContext().Response.Close(); });
        return address;
    }

    // A fresh save and settings folder, then scene "Main".
    public static Init_Menu StartMain(DataStore data = null, bool serverTime = true)
    {
        // A new temporary folder on every start, so no save or settings file carries over from an
        // earlier test.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        ManagerStore.dataStore = data ?? new DataStore();
        // Pause and win panels leave time stopped, so it is restarted for the new scene.
        Time.timeScale = 1;
        output.GetStringBuilder().Clear();
        // Passing null gives the scene no time server, which the missions test uses for its
        // no-internet case.
        Scenes.Register(serverTime ? timeServer : null);
        SceneManager.LoadScene("Main");
        EngineLoop.Run(0.1f);
        return GameObject.FindObjectOfType<Init_Menu>();
    }

    public static Init_Game Game()
    {
        StartMain();
        Click("Modal/Play");
        return GameObject.FindObjectOfType<Init_Game>();
    }

    public static GameObject Find(string path) => EngineLoop.Find(path);

    public static void Click(string path)
    {
        // Fails the test with the path when nothing clickable is there, instead of going on
        // silently.
        Assert.True(EngineLoop.Click(Find(path)), "nothing to click on " + path);
        EngineLoop.Run(0.1f);
    }

    public static void Back()
    {
        EngineLoop.Press(KeyCode.Escape);
        EngineLoop.Run(0.1f);
    }

    public static string Text(string path) => Find(path).GetComponent<Text>().text;

    /// <summary>
    /// Null when no message is showing. Otherwise it holds the text of the message's first child.
    /// </summary>
    public static string Message => GameObject.FindObjectOfType<GlobalMessageUpper>()?.transform.GetChild(0).GetComponent<Text>().text;
}
