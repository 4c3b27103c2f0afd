using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Plays the game as the console host does: scene 0 is one object with GameSystem, frames are
/// stepped and buttons clicked by name; what the game prints is kept.
/// </summary>
static class Game
{
    static StringWriter output;

    /// <summary>
    /// Writes a save of these int prefs, for example "PP_LEVEL=6", in place of the last one.
    /// </summary>
    public static void Save(params string[] prefs)
    {
        PlayerPrefs.DeleteAll();
        foreach (var pref in prefs.Select(p => p.Split('=')))
        {
            PlayerPrefs.SetInt(pref[0], int.Parse(pref[1]));
        }
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Starts the program from that save: the title shows.
    /// </summary>
    public static void Start(params string[] prefs)
    {
        Save(prefs);
        Launch();
    }

    /// <summary>
    /// Starts the program again on the save there is.
    /// </summary>
    public static void Launch()
    {
        GameData.Restart();
        output = new StringWriter();
        Console.SetOut(output);
        Player.Scenes = new Action[] { () => new GameObject("GameSystem").AddComponent<GameSystem>() };
        SceneManager.LoadScene(0);
        Player.Step(Player.FrameSeconds);
    }

    /// <summary>
    /// Starts from that save with the opening seen, and goes to the play screen.
    /// </summary>
    public static void Play(params string[] prefs)
    {
        Start(prefs.Append("PP_OPENING=1").ToArray());
        Click("Button_Screen");
    }

    public static void Click(string name)
    {
        Assert.True(Player.Click(name), "no button " + name);
    }

    public static string Text(string name)
    {
        return Shown<UnityEngine.UI.Text>(name).text;
    }

    public static string Texture(string name)
    {
        return Shown<UnityEngine.UI.RawImage>(name).texture.name;
    }

    public static bool Active(string name)
    {
        return Shown<Transform>(name).gameObject.activeSelf;
    }

    public static string Front
    {
        get { return Player.FrontView.name; }
    }

    /// <summary>
    /// A component of the front view's object of that name, braces ignored.
    /// </summary>
    public static T Shown<T>(string name)
    {
        return Player.FrontView.GetComponentsInChildren<Transform>(true).First(t => t.name.Trim('{', '}') == name).GetComponent<T>();
    }

    public static GameObject[] Items
    {
        get { return Shown<Transform>("Points").GetComponentsInChildren<UnityEngine.UI.Button>().Select(b => b.gameObject).ToArray(); }
    }

    /// <summary>
    /// How many times the game has printed that text.
    /// </summary>
    public static int Printed(string text)
    {
        return Regex.Matches(output.ToString(), Regex.Escape(text)).Count;
    }
}
