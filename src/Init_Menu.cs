using System;
using System.Net.Http;
using UnityEngine;

/// <summary>
/// Start of the menu scene "Main": asks for server time, then builds the bottom and top bars; the back
/// key goes to the bottom bar.
/// </summary>
public class Init_Menu : MonoBehaviour
{
    // The scene's setting: the address whose HTTP Date header gives the server's time.
    public string timeServer;
    public MenuBarController menuBarController;
    public MenuBarUpperController menuBarUpperController;

    void Start()
    {
        AudioListener.volume = GlobalSettings.audio ? 1 : 0;
        TimeManager.instance.RequestTime(timeServer);
        menuBarController = new MenuBarController();
        menuBarUpperController = new MenuBarUpperController();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            menuBarController.Close();
        }
    }
}

/// <summary>
/// The server's clock: the local clock plus the offset read from the server's HTTP Date header.
/// </summary>
public class TimeManager
{
    public static TimeManager instance = new TimeManager();
    TimeSpan offset;
    bool obtained;

    public void RequestTime(string address)
    {
        obtained = false;
        try
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) })
            {
                var date = client.Send(new HttpRequestMessage(HttpMethod.Head, address)).Headers.Date;
                if (date.HasValue)
                {
                    offset = date.Value.UtcDateTime - DateTime.UtcNow;
                    obtained = true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("No server time: " + e.Message);
        }
    }

    public DateTime getTime()
    {
        return DateTime.Now + offset;
    }

    public bool isServerTimeObtained()
    {
        return obtained;
    }
}
