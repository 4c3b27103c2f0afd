using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The tests share GameData.Instance, PlayerPrefs and the engine's objects.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The rules of GameData that play rests on, through GameData as PlayCtrl uses it: its events
/// subscribed first.
/// </summary>
public class GameDataTests
{
    readonly List<string> events = new List<string>();

    GameData Load(params string[] prefs)
    {
        Game.Save(prefs);
        GameData.Restart();
        var data = GameData.Instance;
        data.OnUpdateScore += score => events.Add("score " + score);
        data.OnLevelUp += level => events.Add("level " + level);
        data.OnSelectEnding += level => events.Add("ending " + level);
        data.OnGameClear += () => events.Add("clear");
        return data;
    }

    [Fact]
    public void CatchAddsFiveOnceAndAnUnknownIdNothing()
    {
        var data = Load();
        data.UpdatePoints();
        var id = data.Points[0].Id;

        data.CatchPoint(id + 1000);
        data.CatchPoint(id);
        data.CatchPoint(id);

        Assert.Equal(new[] { "score 5" }, events);
        Assert.Null(data.Points[0]);
    }

    [Fact]
    public void HeartAddsThirtyUntilNoneIsLeft()
    {
        var data = Load("PP_LEVEL=3", "PP_LOVE_COUNT=2");

        Assert.True(data.GiveLoveItem());
        Assert.True(data.GiveLoveItem());
        Assert.False(data.GiveLoveItem());
        Assert.Equal(new[] { "score 30", "score 60" }, events);
    }

    [Fact]
    public void ReachingTheTargetClampsAndLevelsUpThenPastSixClears()
    {
        var data = Load("PP_LEVEL=6", "PP_TOTAL_SCORE=240");

        data.GiveLoveItem();
        Assert.Equal(new[] { "score 250", "level 7" }, events);
        Assert.Equal(0, data.TotalScore);
        Assert.Equal(7, PlayerPrefs.GetInt("PP_LEVEL"));

        data.Ending(8);
        Assert.True(PlayerPrefs.HasKey("PP_LEVEL_8"));
        Assert.Equal(8, PlayerPrefs.GetInt("PP_LEVEL"));
        data.LevelUp();
        Assert.Equal(new[] { "score 250", "level 7", "ending 8", "clear" }, events);
        Assert.Equal(8, PlayerPrefs.GetInt("PP_LEVEL"));
    }

    [Fact]
    public void HeartsComeBackOneEvery180SecondsUpToThree()
    {
        var data = Load("PP_LOVE_COUNT=0");

        data.UpdateLoveItem(400);
        Assert.Equal(2, data.LoveItem);
        Assert.Equal(140, data.LoveItemRecoverTime);

        data.UpdateLoveItem(1000);
        Assert.Equal(3, data.LoveItem);
    }

    [Fact]
    public void TimeAwayPlacesOneItemPerFiveSecondsAtMostEightAndGivesHeartsBack()
    {
        Load("PP_POINT_COUNT=1", "PP_LOVE_COUNT=1");
        Assert.Equal(6, Reload(23).Points.Count(p => p != null));
        Assert.Equal(1, GameData.Instance.LoveItem);
        Assert.Equal(157, GameData.Instance.LoveItemRecoverTime);

        Assert.Equal(8, Reload(400).Points.Count(p => p != null));
        Assert.Equal(3, GameData.Instance.LoveItem);
    }

    /// <summary>
    /// Loads the save again as if it was written that many seconds ago.
    /// </summary>
    static GameData Reload(int secondsAway)
    {
        PlayerPrefs.SetString("PP_TICKS", DateTime.UtcNow.AddSeconds(-secondsAway).Ticks.ToString());
        GameData.Restart();
        return GameData.Instance;
    }
}
