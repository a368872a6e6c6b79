using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads prefabs and sprites from Resources and makes the global message panel.
/// </summary>
public static class ViewController
{
    public static GameObject GetPrefab(string path)
    {
        return GameObject.Instantiate(Resources.Load<GameObject>(path));
    }

    public static Sprite GetSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    public static GlobalMessageUpper GenerateGlobalMessageUpper()
    {
        return GetPrefab("Prefab/UI/Global Message Upper").GetComponent<GlobalMessageUpper>();
    }
}

public class Message
{
    public string text;
    public float duration;
}

public enum messageEmojiSprite
{
    Coin
}

/// <summary>
/// Message panel: child 0 shows each text in turn for its duration, child 1 the emoji; the panel is
/// destroyed after the last one.
/// </summary>
public class GlobalMessageUpper : MonoBehaviour
{
    List<Message> messages;
    int fontSize;

    public GlobalMessageUpper Message(List<Message> messages, bool top = false, int fontSize = 30)
    {
        this.messages = messages;
        this.fontSize = fontSize;
        return this;
    }

    public void Show(bool top, messageEmojiSprite emoji)
    {
        Show(top, (int)emoji);
    }

    public void Show(bool top, int emoji)
    {
        transform.GetChild(1).GetComponent<Image>().sprite = ViewController.GetSprite("Sprites/UI Menu/Emoji/" + emoji);
        StartCoroutine(ShowMessages());
    }

    IEnumerator ShowMessages()
    {
        var text = transform.GetChild(0).GetComponent<Text>();
        text.fontSize = fontSize;
        foreach (var message in messages)
        {
            text.text = message.text;
            yield return new WaitForSeconds(message.duration);
        }
        Destroy(gameObject);
    }
}

/// <summary>
/// Marks a panel that the back key dismisses; the live one with the highest priority is asked first.
/// </summary>
public class FocusInstance : MonoBehaviour
{
    public int priorityFocus;
    public event EventHandler FocusEvent;

    public void Focus()
    {
        if (FocusEvent != null)
            FocusEvent(this, EventArgs.Empty);
    }
}

public static class FocusInstanceHelper
{
    public static FocusInstance GetFocusInstance()
    {
        return GameObject.FindObjectsOfType<FocusInstance>().OrderByDescending(f => f.priorityFocus).FirstOrDefault();
    }
}

public static class CoinHelper
{
    /// <summary>
    /// Shows a coin at the position for its short flight, then destroys it and runs done.
    /// </summary>
    public static void CreateCoin_SceneMenu(Vector3 position, Action done)
    {
        var coin = ViewController.GetPrefab("Prefab/UI/Coin");
        coin.transform.position = position;
        GameObject.FindObjectOfType<Init_Menu>().StartCoroutine(Fly(coin, done));
    }

    static IEnumerator Fly(GameObject coin, Action done)
    {
        yield return new WaitForSeconds(0.5f);
        GameObject.Destroy(coin);
        done();
    }
}
