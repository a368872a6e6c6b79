/*
 * Plays UI and gameplay sound effects through one shared AudioSource, instantiated from a prefab
 * on first use. Each public method loads its clip from Resources and calls PlayAudio, which
 * assigns the clip only when its name differs from the one assigned last. The static constructor
 * clears that remembered name on every scene load.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class SoundsMenuController
{
    static AudioSource audioSource;
    static AudioClip audioClip;
    static string audioCurrent = string.Empty;

    static SoundsMenuController()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Clearing the name makes the next PlayAudio assign its clip to the source again.
        audioCurrent = string.Empty;
    }

    public static void MenuButton()
    {

        audioClip = Resources.Load<AudioClip>("Sound/Clip/UI/6");
        PlayAudio();
    }

    public static void Rewards()
    {
        audioClip = Resources.Load<AudioClip>("Sound/Clip/UI/2");
        PlayAudio();
    }

    //Gameplay Controllers

    public static void TapOrMove()
    {
        audioClip = Resources.Load<AudioClip>("Sound/Clip/Gameplay/1.1");
        PlayAudio();
    }

    public static void PositiveMove()
    {
        audioClip = Resources.Load<AudioClip>("Sound/Clip/Gameplay/1.2");
        PlayAudio();
    }

    public static void ToStack()
    {
        audioClip = Resources.Load<AudioClip>("Sound/Clip/Gameplay/5");
        PlayAudio();
    }

    public static void Initialize()
    {
        audioClip = Resources.Load<AudioClip>("Sound/Clip/Gameplay/3.2");
        PlayAudio();
    }

    private static void PlayAudio()
    {
        LoadAudioSource();
        // Repeating the same effect skips the reassignment; Play restarts the shared source, so a
        // new call cuts off any sound still playing.
        if (!audioCurrent.Equals(audioClip.name))
        {
            audioCurrent = audioClip.name;
            audioSource.clip = audioClip;
        }

        audioSource.Play();
    }

    private static void LoadAudioSource()
    {
        // Unity's overloaded == treats a destroyed source as null, so a new one is instantiated
        // once the old one has been destroyed.
        if (audioSource == null)
        {
            audioSource = ViewController.GetPrefab("Sound/Audio Source").GetComponent<AudioSource>();
        }
    }
}
