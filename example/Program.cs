// The console host, in the part of the Unity player: scene 0 is one object with GameSystem. It
// reads commands from standard input (click NAME, wait SECONDS, look, pause, resume) and sends
// OnApplicationQuit at the end of input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        Player.Scenes = new Action[] { () => new GameObject("GameSystem").AddComponent<GameSystem>() };
        SceneManager.LoadScene(0);
        Player.Step(Player.FrameSeconds);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splitting into at most two parts keeps a name with spaces whole; with a single word,
            // words.Last() is the command itself, so a bare "click" looks for a button named
            // "click".
            var words = line.Trim().Split(' ', 2);
            // Echoing each input line keeps the transcript readable next to what the commands
            // print.
            Console.WriteLine("> " + line);
            switch (words[0])
            {
                case "click":
                    if (!Player.Click(words.Last()))
                    {
                        Console.WriteLine("no button " + words.Last() + " to click");
                    }
                    break;
                case "wait":
                    // The invariant culture makes "wait 0.5" read the dot as the decimal point
                    // whatever the machine's locale.
                    Player.Step(float.Parse(words.Last(), CultureInfo.InvariantCulture));
                    break;
                case "look":
                    // Listing starts at Player.Root's children, so the root itself is never
                    // printed.
                    for (int i = 0; i < Player.Root.transform.childCount; i++)
                    {
                        Look(Player.Root.transform.GetChild(i).gameObject, 0);
                    }
                    break;
                case "pause":
                    // GameSystem saves the game on true and broadcasts OnApplicationResume to the
                    // views on false.
                    Player.Send("OnApplicationPause", true);
                    break;
                case "resume":
                    Player.Send("OnApplicationPause", false);
                    break;
                default:
                    Console.WriteLine("commands: click NAME, wait SECONDS, look, pause, resume");
                    break;
            }
        }

        // ReadLine returns null at the end of input, which ends the loop; GameSystem then saves
        // the game.
        Player.Send("OnApplicationQuit");
    }

    /// <summary>
    /// Prints an active object with what it shows, then its active children.
    /// </summary>
    static void Look(GameObject go, int depth)
    {
        // An inactive object is skipped together with its whole subtree, because its children are
        // never visited.
        if (!go.activeSelf)
        {
            return;
        }

        // Two spaces per level, so depth 2 gives four leading spaces.
        var line = new string(' ', depth * 2) + go.name;
        var text = go.GetComponent<Text>();
        var image = go.GetComponent<Image>();
        var rawImage = go.GetComponent<RawImage>();
        var button = go.GetComponent<Button>();
        var position = go.transform.localPosition;
        // A missing component tests false, so only the parts the object actually has are added to
        // the line.
        if (text)
        {
            // Newlines become " / " so each object stays on one output line.
            line += " \"" + text.text.Replace("\n", " / ") + "\"";
        }
        if (image)
        {
            line += " sprite " + (image.sprite ? image.sprite.name : "none") + " fill " + image.fillAmount.ToString(CultureInfo.InvariantCulture);
        }
        if (rawImage)
        {
            line += rawImage.enabled ? " texture " + (rawImage.texture ? rawImage.texture.name : "none") : " hidden";
        }
        // A button counts as pressable only when it is both enabled and interactable.
        if (button && !(button.enabled && button.interactable))
        {
            line += " (cannot be pressed)";
        }
        // A position is printed only when it is off the origin, rounded to whole units, so
        // 12.6,-3.2 prints as "at 13,-3".
        if (position.x != 0 || position.y != 0)
        {
            line += string.Format(CultureInfo.InvariantCulture, " at {0:0},{1:0}", position.x, position.y);
        }
        Console.WriteLine(line);

        for (int i = 0; i < go.transform.childCount; i++)
        {
            Look(go.transform.GetChild(i).gameObject, depth + 1);
        }
    }
}
