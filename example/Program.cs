using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: registers the scenes, loads the main menu, runs the frames each input line asks for and
/// prints one line of what the screen shows after it.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Scenes.Setup();
        Host.LoadScene(0);
        for (string line; (line = Console.ReadLine()) != null;)
            if (Run(line)) Console.WriteLine(View());
    }

    /// <summary>
    /// A line: a frame count (default 1), then Axis=value held for those frames, Name pressed and
    /// click=ObjectName clicked on the first frame; # starts a comment. False for an empty line.
    /// </summary>
    public static bool Run(string line)
    {
        string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return false;
        bool counted = int.TryParse(words[0], out int frames);
        var held = new List<string>();
        foreach (string word in words.Skip(counted ? 1 : 0))
        {
            string[] parts = word.Split('=');
            if (parts.Length == 1) Host.Press(word);
            else if (parts[0] == "click") GameObject.Find(parts[1])?.GetComponent<Button>().onClick.Invoke();
            else
            {
                Host.SetAxis(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture));
                held.Add(parts[0]);
            }
        }
        for (int i = 0; i < (counted ? frames : 1); i++) Host.Frame();
        held.ForEach(axis => Host.SetAxis(axis, 0));
        return true;
    }

    /// <summary>Scene and time, active texts and images, the selected button, looping and one-shot sounds.</summary>
    public static string View()
    {
        var view = new StringBuilder($"[{SceneManager.GetActiveScene().name} {Time.time:F2}s]");
        GameObject[] shown = Host.Objects.Where(o => o.activeInHierarchy).ToArray();
        foreach (GameObject obj in shown)
        {
            var text = obj.GetComponent<TextMeshProUGUI>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) view.Append($" {obj.name}=\"{text.text}\"");
            var image = obj.GetComponent<Image>();
            if (image != null && image.enabled) view.Append($" {obj.name}={image.fillAmount:F2}");
        }
        if (Host.selected != null && Host.selected.activeInHierarchy) view.Append($" | selected: {Host.selected.name}");
        var loops = shown.Where(o => o.transform.parent == null).SelectMany(o => o.GetComponentsInChildren<AudioSource>())
            .Where(s => s.loop && s.isPlaying && s.clip != null).Select(s => s.clip.name);
        view.Append($" | loops: {string.Join(", ", loops)} | once: {string.Join(", ", Host.oneShots)}");
        Host.oneShots.Clear();
        return view.ToString();
    }
}
