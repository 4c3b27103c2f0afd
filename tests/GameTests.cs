/*
 * Plays the game through the Game and Player helpers: each test seeds saved PlayerPrefs entries as
 * "KEY=value" strings, clicks named buttons, advances time with Player.Step, then checks shown
 * texts, textures, sprites, printed lines and saved prefs. Each test begins with Game.Start or
 * Game.Play and the prefs it passes. Timed behaviour is checked on both sides of its threshold, as
 * with 0.9 and 1.1 seconds around the one-second reload.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game played as the console host plays it, screen by screen, then the branches it rests on.
/// </summary>
public class GameTests
{
    [Fact]
    public void StartShowsTheTitleWithItsLanguage()
    {
        Game.Start();
        Assert.Equal("Title", Game.Front);
        Assert.Equal("English", Game.Text("Label"));
    }

    [Fact]
    public void TheLanguageSwitchReachesTheTexts()
    {
        Game.Start();
        // Clicking the language button shows Japanese on the title label, and the opening entered
        // next shows Japanese content.
        Game.Click("Button_Lang");
        Assert.Equal("Japanese", Game.Text("Label"));
        Game.Click("Button_Screen");
        Assert.StartsWith("ある朝", Game.Text("Content"));
    }

    [Fact]
    public void ResetWipesTheSaveAndReloadsTheSceneAfterOneSecond()
    {
        // Level 3 is seeded with its diary page unlocked, so the reset must clear a real entry and
        // drop a nonzero level.
        Game.Start("PP_LEVEL=3", "PP_LEVEL_3=1");
        var title = Player.FrontView;
        Game.Click("Button_Reset");
        Assert.False(PlayerPrefs.HasKey("PP_LEVEL_3"));
        Assert.Equal(0, GameData.Instance.Level);
        // The title view captured before the click still exists at 0.9 seconds and is gone by 1.1
        // seconds, so the scene reloads between the two.
        Player.Step(0.9f);
        Assert.True(title);
        Player.Step(0.2f);
        Assert.False(title);
        Assert.Equal("Title", Game.Front);
    }

    [Fact]
    public void TheTitleShowsAnInterstitialAndARewardVideo()
    {
        Game.Start();
        Game.Click("Button_Ad");
        Game.Click("Button_AdReward");
        Assert.Equal(1, Game.Printed("ad: interstitial"));
        Assert.Equal(1, Game.Printed("ad: reward video"));
    }

    [Fact]
    public void FirstPlayShowsTheOpeningWhichClosesItselfAndIsMarkedSeen()
    {
        Game.Start();
        Game.Click("Button_Screen");
        Assert.Equal("bg_opening", Game.Texture("Decoration"));
        Assert.Equal(1, Game.Printed("play bgm_opening"));
        Player.Step(20);
        Assert.Equal("Play", Game.Front);
        Assert.Equal(1, Game.Printed("play bgm_0"));
        Assert.Equal(1, PlayerPrefs.GetInt("PP_OPENING"));
    }

    [Fact]
    public void ItemsAppearEveryFiveSecondsAndMoveAndTheTutorialPointsAtOne()
    {
        // Play starts with one item, and more appear at five-second steps, so after 7 + 5 = 12
        // seconds three items are shown.
        Game.Play();
        var point = Game.Items[0].transform;
        var first = point.localPosition;
        Player.Step(7);
        var second = point.localPosition;
        Player.Step(5);
        Assert.Equal(3, Game.Items.Length);
        // A move is random and zero about once in a hundred, so two moves are looked at.
        Assert.False(first.Equals(second) && second.Equals(point.localPosition), "the item did not move");
        Assert.NotEqual(Vector3.zero, Game.Shown<Transform>("Character").localPosition);
        // Only one item carries an active arrow.
        Assert.Single(Game.Items, item => item.transform.Find("Arrow").gameObject.activeSelf);
    }

    [Fact]
    public void TappingAnItemSendsTheCharacterToEatItForFivePoints()
    {
        Game.Play();
        var item = Game.Items[0];
        var position = item.transform.localPosition;
        Game.Click(item.name);
        // Three seconds is long enough for the character to reach the item and for the item to be
        // destroyed; a destroyed Unity object converts to false.
        Player.Step(3);
        Assert.False(item);
        Assert.Equal(position, Game.Shown<Transform>("Character").localPosition);
        Assert.Equal(1, Game.Printed("play se_item"));
        // Level 0 needs 20 points, so one item's 5 points shows "5 / 20" and fills the bar to 5 /
        // 20 = 0.25.
        Assert.Equal("5 / 20", Game.Text("Score"));
        Assert.Equal(0.25f, Game.Shown<Image>("Exp").fillAmount);
    }

    [Fact]
    public void AHeartGivesThirtyAndComesBackAfter180Seconds()
    {
        // At level 1 the goal is 50, so one heart's 30 points shows "30 / 50" without a level-up.
        Game.Play("PP_LEVEL=1");
        Game.Click("Button_Love");
        Player.Step(0.1f);
        Assert.Equal(1, Game.Printed("play se_love"));
        Assert.Equal("30 / 50", Game.Text("Score"));
        Assert.Equal("heart_2", Game.Shown<Image>("LoveNumber").sprite.name);
        // A heart spent from the full count of three leaves two and starts a 180-second countdown;
        // once it ends the count is back to three and the countdown text is hidden.
        Assert.Equal("Next heart in 180s", Game.Text("LoveRecoverTime"));
        Player.Step(180);
        Assert.Equal("heart_3", Game.Shown<Image>("LoveNumber").sprite.name);
        Assert.False(Game.Active("LoveRecoverTime"));
    }

    [Fact]
    public void ALevelUpEvolvesShowsTheNewDiaryPageThenTheNextStage()
    {
        Game.Play();
        // At level 0 one heart's 30 points passes the goal of 20, which levels up to 1 and shows
        // the new diary page.
        Game.Click("Button_Love");
        Player.Step(7);
        Assert.Equal("Day 2: Hello", Game.Text("Title"));
        Assert.Equal("c1_0", Game.Texture("Character"));
        Assert.Equal("Evolution 14%", Game.Text("EvolutionProgress"));
        // The diary shown after a level-up offers no page arrows and starts no interstitial.
        Assert.False(Game.Active("Button_Left") || Game.Active("Button_Right"));
        Assert.Equal(1, PlayerPrefs.GetInt("PP_LEVEL_1"));
        // Closing the page moves play to the next stage: background, items and music switch to
        // their level-1 versions and the score starts again at 0 / 50.
        Game.Click("Button_MenuClose");
        Assert.Equal("bg_1", Game.Texture("Background"));
        Assert.Equal("item_1", Game.Items[0].GetComponent<RawImage>().texture.name);
        Assert.Equal("0 / 50", Game.Text("Score"));
        Assert.Equal(1, Game.Printed("play bgm_1"));
    }

    [Fact]
    public void LevelSevenOpensTheEndingChoiceWhichIsRecordedAndPlayedAsALevelUp()
    {
        Game.Play("PP_LEVEL=6", "PP_TOTAL_SCORE=240");
        // Returning to the title and entering play again keeps the seeded level 6 with 240 points;
        // the next heart then passes the goal and leads to the ending choice.
        ViewManager.Instance.LoadView("Title");
        Game.Click("Button_Screen");
        Game.Click("Button_Love");
        Assert.Equal("Ending", Game.Front);
        // The second ending choice sets the level to 8, unlocks its diary page and then plays out
        // like a level-up.
        Game.Click("Button_Ending2");
        Assert.Equal(1, Game.Printed("log: Select ending"));
        Assert.Equal(8, PlayerPrefs.GetInt("PP_LEVEL"));
        Assert.Equal(1, PlayerPrefs.GetInt("PP_LEVEL_8"));
        Player.Step(7);
        Assert.Equal("The sea", Game.Text("Title"));
    }

    [Fact]
    public void ClearingAnEndingStageScrollsItsEndingThenStartsOverAtLevelZero()
    {
        // Level 8 is an ending stage: clearing it scrolls the ending over 15 seconds, then
        // restarts at level 0 with its background and a score of 0 / 20.
        Game.Play("PP_LEVEL=8", "PP_TOTAL_SCORE=290");
        Game.Click("Button_Love");
        Assert.Equal("bg_8_ending", Game.Texture("Decoration"));
        Player.Step(15);
        Assert.Equal("Play", Game.Front);
        Assert.Equal(0, PlayerPrefs.GetInt("PP_LEVEL"));
        Assert.Equal("bg_0", Game.Texture("Background"));
        Assert.Equal("0 / 20", Game.Text("Score"));
    }

    [Fact]
    public void TheMenuShowsAnInterstitialEverySecondOpenAndCloseAndReviewOpensTheStore()
    {
        Game.Play();
        // The first open and close of the menu show no interstitial; the second open shows one and
        // the second close another, for a total of two.
        Game.Click("Button_Menu");
        Game.Click("Button_MenuClose");
        Assert.Equal(0, Game.Printed("ad: interstitial"));
        Game.Click("Button_Menu");
        Assert.Equal(1, Game.Printed("ad: interstitial"));
        Game.Click("Button_MenuClose");
        Assert.Equal(2, Game.Printed("ad: interstitial"));
        Game.Click("Button_Review");
        Game.Click("Button_Yes");
        // Confirming the store request opens its page; the following No click leaves play in
        // front.
        Assert.Equal(1, Game.Printed("open: https://review.example/landing"));
        Game.Click("Button_No");
        Assert.Equal("Play", Game.Front);
    }

    [Fact]
    public void TheDiaryWalksTheUnlockedPagesOnlyAndShares()
    {
        // Level 2 is current and pages 2 and 7 are unlocked; the level-1 page is not, so the
        // arrows skip it.
        Game.Play("PP_LEVEL=2", "PP_LEVEL_2=1", "PP_LEVEL_7=1", "PP_LEVELUP_COUNT=2");
        Game.Click("Button_Menu");
        Game.Click("Button_Diary");
        Assert.Equal("Day 3: First steps", Game.Text("Title"));
        // Two saved level-ups show 28%, twice the 14% seen after one.
        Assert.Equal("Evolution 28%", Game.Text("EvolutionProgress"));
        Game.Click("Button_Left");
        // Moving left from day 3 lands on day 1, the first page, where the left arrow is hidden.
        Assert.Equal("Day 1: The egg", Game.Text("Title"));
        Assert.Equal("c0_0", Game.Texture("Character"));
        Assert.False(Game.Active("Button_Left"));
        Game.Click("Button_Right");
        // Two right moves from day 1 pass day 3 and stop on the level-7 page, the last unlocked
        // one, where the right arrow is hidden.
        Game.Click("Button_Right");
        Assert.Equal("The sky", Game.Text("Title"));
        Assert.False(Game.Active("Button_Right"));
        Game.Click("Button_Twitter");
        Game.Click("Button_Facebook");
        Assert.Equal(2, Game.Printed("share: "));
    }

    [Fact]
    public void AnUnlockedEndingReplaysWithoutResettingAndLockedOnesCannotBePressed()
    {
        // PP_LEVEL_9 unlocks only the third ending; the first stays locked, shows the off sprite
        // and cannot be clicked.
        Game.Play("PP_LEVEL=3", "PP_TOTAL_SCORE=60", "PP_LEVEL_9=1");
        Game.Click("Button_Menu");
        Game.Click("Button_Ending");
        Assert.False(Player.Click("Button_Ending1"));
        Assert.Equal("ending_off", Game.Shown<Image>("Button_Ending1").sprite.name);
        Game.Click("Button_Ending3");
        Assert.Equal("bg_9_ending", Game.Texture("Decoration"));
        // An ending replayed from the menu returns to play with the seeded level 3 and 60 points
        // left as they were.
        Player.Step(15);
        Assert.Equal("Play", Game.Front);
        Assert.Equal("60 / 120", Game.Text("Score"));
        Assert.Equal(3, PlayerPrefs.GetInt("PP_LEVEL"));
    }

    [Fact]
    public void HelpPagesMoveWithTheArrowsAndTheDotsFollow()
    {
        Game.Play();
        Game.Click("Button_Menu");
        Game.Click("Button_Help");
        // Help opens on its first page, so the left arrow cannot be clicked there; after two right
        // moves the last page blocks the right arrow.
        Player.Step(0.1f);
        Assert.False(Player.Click("Button_Left"));
        Game.Click("Button_Right");
        Player.Step(0.5f);
        Game.Click("Button_Right");
        Player.Step(0.5f);
        Assert.False(Player.Click("Button_Right"));
        Game.Click("Button_Left");
        Player.Step(0.5f);
        // One move back leaves the middle of three pages current, so its dot is marked and the
        // pages sit at x = -640.
        Assert.Equal(new[] { "dot", "dot_current", "dot" }, Game.Shown<Transform>("Dots").GetComponentsInChildren<Image>().Select(i => i.sprite.name));
        Assert.Equal(-640, Game.Shown<Transform>("Pages").localPosition.x);
    }

    [Fact]
    public void TheMenuOpensTermsAndTheStorePageSharesAndItemOnlyLogs()
    {
        Game.Play();
        Game.Click("Button_Menu");
        Game.Click("Button_Term");
        Game.Click("Button_TermClose");
        Assert.Equal("Play", Game.Front);
        Game.Click("Button_Menu");
        Game.Click("Button_Review");
        Game.Click("Button_Share");
        // The item button only logs, while the store page opens and sharing prints once.
        Game.Click("Button_Item");
        Assert.Equal(1, Game.Printed("open: https://app.example/landing"));
        Assert.Equal(1, Game.Printed("share: "));
        Assert.Equal(1, Game.Printed("log: Item"));
    }

    [Fact]
    public void TheScenarioViewShowsTheCurrentLevelsText()
    {
        Game.Play("PP_LEVEL=4");
        // Opened by hand, the scenario view shows the current level's text, here level 4's "Day 5"
        // page.
        ViewManager.Instance.LoadModalView("Scenario");
        Assert.Equal("Day 5: Bigger", Game.Text("Title"));
        Assert.Equal("It is twice as big now. The bed is too small.", Game.Text("Content"));
        Game.Click("Button_MenuClose");
        Assert.Equal("Play", Game.Front);
    }

    [Fact]
    public void PauseAndQuitSaveAndTheNextStartPlacesItemsAndCountsTheTimeAwayTowardTheNextHeart()
    {
        Game.Play("PP_LOVE_COUNT=1");
        Player.Step(1);
        // Pausing saves the number of items shown, one after a single second.
        Player.Send("OnApplicationPause", true);
        Assert.Equal(1, PlayerPrefs.GetInt("PP_POINT_COUNT"));
        Player.Send("OnApplicationPause", false);
        Player.Step(2.5f);
        Assert.Equal(2, Game.Items.Length);

        Player.Send("OnApplicationQuit");
        // Writing the saved time 30 seconds into the past before relaunch stands for time spent
        // away from the game.
        PlayerPrefs.SetString("PP_TICKS", DateTime.UtcNow.AddSeconds(-30).Ticks.ToString());
        PlayerPrefs.Save();
        Game.Launch();
        Game.Click("Button_Screen");
        Player.Step(0.1f);
        Assert.Equal(8, Game.Items.Length);
        Assert.Equal("heart_1", Game.Shown<Image>("LoveNumber").sprite.name);
        // With one heart left, the 30 seconds away count toward the 180-second wait, leaving 180 -
        // 30 = 150.
        Assert.Equal("Next heart in 150s", Game.Text("LoveRecoverTime"));
    }

    [Fact]
    public void TapsAreIgnoredDuringACatchAndDuringTheLevelUp()
    {
        // With 15 points seeded, the first item's 5 makes 20, the level-0 goal, so the catch ends
        // in a level-up.
        Game.Play("PP_TOTAL_SCORE=15");
        Player.Step(5);
        var items = Game.Items;
        Game.Click(items[0].name);
        // While the character walks to the first item, the second tap and the heart are ignored;
        // the second item still exists after two seconds.
        Game.Click(items[1].name);
        Game.Click("Button_Love");
        Player.Step(2);
        Assert.True(items[1]);
        // These taps fall inside the level-up and are ignored, so only one item sound plays, no
        // heart sound plays and the diary ends up in front.
        Game.Click(items[1].name);
        Game.Click("Button_Love");
        Game.Click("Button_Menu");
        Game.Click("Button_Review");
        Assert.Equal("Play", Game.Front);
        Player.Step(6);
        Assert.Equal(1, Game.Printed("play se_item"));
        Assert.Equal(0, Game.Printed("play se_love"));
        Assert.Equal("Diary", Game.Front);
    }

    [Fact]
    public void HeartsWaitTwoSecondsBetweenAndNoneLeftDisablesTheButton()
    {
        Game.Play("PP_LEVEL=3", "PP_LOVE_COUNT=2");
        // The second heart, clicked at once, and a third at 1.9 seconds are both ignored because
        // hearts need two seconds between them; the one at 2.1 seconds goes through.
        Game.Click("Button_Love");
        Game.Click("Button_Love");
        Player.Step(1.9f);
        Game.Click("Button_Love");
        Assert.Equal(1, Game.Printed("play se_love"));
        Player.Step(0.2f);
        Game.Click("Button_Love");
        Player.Step(0.1f);
        // Both hearts are spent, so the button cannot be clicked, and the two accepted hearts give
        // 2 × 30 = 60 of level 3's 120.
        Assert.False(Player.Click("Button_Love"));
        Assert.Equal(2, Game.Printed("play se_love"));
        Assert.Equal("60 / 120", Game.Text("Score"));
    }

    [Fact]
    public void TheOpeningClosedByHandIsMarkedSeenAndClosesOnce()
    {
        Game.Start();
        Game.Click("Button_Screen");
        // Closing the opening by hand marks it seen, and play music starts only once even after
        // the opening's own 20 seconds have passed.
        Game.Click("Button_MenuClose");
        Assert.Equal("Play", Game.Front);
        Assert.Equal(1, PlayerPrefs.GetInt("PP_OPENING"));
        Player.Step(20);
        Assert.Equal(1, Game.Printed("play bgm_0"));
    }
}
