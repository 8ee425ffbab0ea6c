using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scenes as a player would, from a clean start.</summary>
static class Game
{
    static bool registered;

    public static void Load(int scene)
    {
        if (!registered) Scenes.Setup();
        registered = true;
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(0);
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
        Host.oneShots.Clear();
        Host.LoadScene(scene);
    }

    /// <summary>A scene of the test's own, built by the given builder.</summary>
    public static void Bench(Action build)
    {
        Host.AddScene(99, "Bench", build);
        Load(99);
    }

    /// <summary>A level, by default with the helper's trigger off so that no slow motion comes in between.</summary>
    public static void Level(int scene = 1, bool helper = false)
    {
        Load(scene);
        GameObject.Find("Helper Trigger").SetActive(helper);
    }

    /// <summary>A level after the countdown, with Randy on the first rail.</summary>
    public static Randy Ride(int scene = 1, bool helper = false)
    {
        Level(scene, helper);
        Play("250");
        return Find<Randy>("Randy");
    }

    public static void Play(params string[] lines)
    {
        foreach (string line in lines) Program.Run(line);
    }

    public static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    public static string Text(string name) => Find<TMPro.TextMeshProUGUI>(name).text;
    public static bool Shown(string name) => GameObject.Find(name) != null;
    public static int Count(string name) => Host.Objects.Count(o => o.name == name);
}
