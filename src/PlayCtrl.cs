/*
 * Drives the main play screen. OnActive binds the UI, subscribes to GameData events and starts a
 * repeating sync that matches on-screen point objects to GameData.Points: existing objects are
 * tweened, and new ones are cloned from a hidden template. Tapping a point walks the character to
 * it, destroys the object and then reports the catch to GameData. Two flags gate the work:
 * runningEvent covers the level-up animation and runningPoint covers a catch in progress. OnActive
 * must run first, because every bound field is null until then.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Easings;
using SimpleJSON;
using UnityEngine.Events;

public class PlayCtrl : BaseCtrl
{

    /// <summary>
    /// Seconds between position syncs, also used as the first delay of the repeating invoke.
    /// </summary>
    const float UPDATE_OBJECT_POSITION_SECS = 5;
    /// <summary>
    /// Tween length for points and for the character's random move; it is shorter than the sync
    /// interval (2 &lt; 5), so each move ends before the next sync starts.
    /// </summary>
    const float REACH_OBJECT_SECS = 2;

    /// <summary>
    /// Maps a GameData point Id to its clone; an entry may still hold a destroyed object, which
    /// Unity's bool test treats as false.
    /// </summary>
    Dictionary<int, GameObject> pointMap = new Dictionary<int, GameObject>();
    Object backgroundObject;
    RawImage backgroundRawImage;
    Image expImage;
    Image loveNumber;
    Text scoreText;
    Text loveRecoverTimeText;
    Button loveButton;
    Character character;
    GameObject pointRoot;
    GameObject pointTemplate;

    /// <summary>
    /// True while StartLevelUpAction runs; it blocks syncs, catches, love use and the menu and
    /// review buttons.
    /// </summary>
    bool runningEvent;
    /// <summary>
    /// True from the start of a catch until its finish callback, so a second catch or a love use
    /// waits.
    /// </summary>
    bool runningPoint;

    /// <summary>
    /// Cooldown after a successful love use: set to 2, lowered each frame, and floored at -1.
    /// </summary>
    float loveItemWatingSecs;

    /// <summary>
    /// Overwritten in OnActive with the template's x scale.
    /// </summary>
    [SerializeField]
    float baseItemScale;

    /// <summary>
    /// Indexed by love item count minus one, clamped to 0..2, so three sprites are read.
    /// </summary>
    [SerializeField]
    Sprite[] loveNumbers;

    #region Unity Method

    public override void OnActive(object data)
    {
        base.OnActive(data);

        //initialize
        pointMap.Clear();

        // component
        backgroundRawImage = GetBindingObject<RawImage>("Background");
        expImage = GetBindingObject<Image>("Exp");
        scoreText = GetBindingObject<Text>("Score");
        loveRecoverTimeText = GetBindingObject<Text>("LoveRecoverTime");
        loveNumber = GetBindingObject<Image>("LoveNumber");
        loveButton = GetBindingObject<Button>("Button_Love");
        character = GetBindingObject<Character>("Character");
        pointRoot = GetBindingObject("Points");
        // The template is the child named "Template" under the points root; it is hidden so that
        // only its clones show.
        pointTemplate = pointRoot.transform.Find("Template").gameObject;
        pointTemplate.SetActive(false);

        // object
        baseItemScale = pointTemplate.transform.localScale.x;

        // event handler
        var gdData = GameData.Instance;
        // Each subscription is removed in OnDeactive; without that, a reactivation would run every
        // handler twice per event.
        gdData.OnUpdateScore += Data_OnUpdateScore;
        gdData.OnLevelUp += GameData_Instance_OnLevelUp;
        gdData.OnSelectEnding += Data_OnSelectEnding;
        gdData.OnGameClear += GameData_OnGameClear;
        gdData.OnDisplayAd += GameData_OnDisplayAd;

        // The first repeat fires after 5 s, so the direct call below gives an immediate first
        // sync.
        InvokeRepeating("UpdateObjectPositions", UPDATE_OBJECT_POSITION_SECS, UPDATE_OBJECT_POSITION_SECS);

        UpdateObjectPositions();
        UpdateScoreDisplay();

        // initialize character
        character.ReloadGraphic(true);

        // Runs after the first sync, so it also retextures the clones that sync just made from the
        // template.
        Reload();

        // When IsOpening is true, the stage BGM plays; otherwise the opening scroll scenario is
        // shown with its own background and BGM.
        if (GameData.Instance.IsOpening)
        {
            GameSystem.Instance.PlayStageBgm(GameData.Instance.Level);
        }
        else
        {
            ShowScrollScenario("scenario_opening", true, "bg_opening", "bgm_opening");
        }
    }

    void OnDeactive()
    {
        var gdData = GameData.Instance;
        gdData.OnUpdateScore -= Data_OnUpdateScore;
        gdData.OnLevelUp -= GameData_Instance_OnLevelUp;
        gdData.OnSelectEnding -= Data_OnSelectEnding;
        gdData.OnGameClear -= GameData_OnGameClear;
        gdData.OnDisplayAd -= GameData_OnDisplayAd;

        // OnActive starts the repeating reposition again.
        CancelInvoke();
    }

    void OnDestroy()
    {
        CancelInvoke();
    }

    void Update()
    {
        var gd = GameData.Instance;
        // Advances GameData's love recovery timer by this frame's time.
        gd.UpdateLoveItem(Time.deltaTime);

        if (loveButton)
        {
            loveButton.enabled = gd.LoveItem > 0;
        }
        if (loveRecoverTimeText)
        {
            // The countdown shows only below 3 items, rounded up: 2.1 s remaining displays as 3.
            loveRecoverTimeText.gameObject.SetActive(gd.LoveItem < 3);
            loveRecoverTimeText.text = string.Format(Localization.Get("RECOVER_SECS"), Mathf.CeilToInt(gd.LoveItemRecoverTime));
        }

        // love number
        loveItemWatingSecs -= Time.deltaTime;
        // The floor keeps the cooldown from growing ever more negative while idle.
        if (loveItemWatingSecs < -1f)
        {
            loveItemWatingSecs = -1f;
        }
        loveNumber.gameObject.SetActive(gd.LoveItem > 0);
        // LoveItem 5 gives Clamp(4, 0, 2) = 2, the third sprite; at 0 the index is 0, but the
        // image is hidden.
        loveNumber.sprite = loveNumbers[Mathf.Clamp(gd.LoveItem - 1, 0, 2)];

        // Level 0 is the tutorial; each frame picks an arrow target if none is set.
        if (GameData.Instance.Level == 0)
        {
            ChoiceTutorialPoint();
        }
    }

    #endregion

    void UpdateObjectPositions()
    {
        // Skipped during level-up so that points and the character stay put while it plays.
        if (runningEvent)
        {
            return;
        }

        var gd = GameData.Instance;
        gd.UpdatePoints();

        for (int i = 0; i < gd.Points.Length; i++)
        {
            var point = gd.Points[i];

            // Null slots in Points are skipped.
            if (point == null)
            {
                continue;
            }

            // Move or Create
            if (pointMap.ContainsKey(point.Id))
            {
                // A destroyed clone fails this test and its entry is dropped; if GameData still
                // lists the point, a later sync creates a fresh object for it.
                if (pointMap[point.Id])
                {
                    iTween.MoveTo(pointMap[point.Id], iTween.Hash("x", point.Position.x, "y", point.Position.y, "islocal", true, "time", REACH_OBJECT_SECS, "easeType", iTween.EaseType.linear));
                }
                else
                {
                    pointMap.Remove(point.Id);
                }
            }
            else
            {
                var go = GameObject.Instantiate(pointTemplate);
                go.SetActive(true);
                // Id 7 becomes "Point_0007".
                go.name = string.Format("Point_{0:D4}", point.Id);

                var gtr = go.transform;
                // Passing false keeps the local coordinates, so point.Position is taken relative
                // to the points root.
                gtr.SetParent(pointRoot.transform, false);
                gtr.localPosition = point.Position;
                gtr.localScale = Vector3.one * baseItemScale;

                var btn = go.GetComponent<Button>();
                // point is declared inside the loop, so each button's lambda captures its own Id.
                btn.onClick.AddListener(() =>
                    {
                        CatchPoint(point.Id);
                    });

                pointMap.Add(point.Id, go);
            }
        }

        character.MoveRandomPlace(REACH_OBJECT_SECS);
    }

    void CatchPoint(int pointId)
    {
        // Taps are ignored during level-up or while another catch runs.
        if (runningEvent || runningPoint)
        {
            return;
        }
        if (pointMap.ContainsKey(pointId))
        {
            // Do Catch
            runningPoint = true;
            var point = pointMap[pointId];
            // The first callback clears the tutorial target, plays the sound and destroys the
            // object; the second reports the catch, removes the map entry and releases
            // runningPoint.
            character.MoveTo(point.transform.localPosition, () =>
                {
                    if (this.tutorialPoint == point)
                    {
                        this.tutorialPoint = null;
                    }

                    GameSystem.Instance.GetService<AudioService>().Play("se_item");

                    Destroy(point);
                }, () =>
                {
                    var gd = GameData.Instance;
                    gd.CatchPoint(pointId);

                    pointMap.Remove(pointId);

                    runningPoint = false;
                });
        }
    }

    #region Tutorial Method

    /// <summary>
    /// The point now showing the tutorial arrow; it is cleared when caught so that another is
    /// chosen.
    /// </summary>
    GameObject tutorialPoint;

    void ChoiceTutorialPoint()
    {
        // Takes whichever value the dictionary enumerates first; the null check skips a destroyed
        // clone.
        if (this.tutorialPoint == null && pointMap.Count > 0)
        {
            var p = pointMap.Values.First();
            if (p != null)
            {
                this.tutorialPoint = p;
                p.GetComponent<Point>().ShowArrow();
            }
        }
    }

    /// <summary>
    /// Hides the arrow on every live point; it is called on each level-up.
    /// </summary>
    void EndTutorial()
    {
        foreach (var p in pointMap.Values)
        {
            if (p != null)
            {
                p.GetComponent<Point>().HideArrow();
            }
        }
    }

    #endregion

    void UpdateBackground(int index)
    {
        // Level 2 gives "Backgrounds/bg_2"; the loaded asset's name is compared with the file name
        // to skip a reload.
        string filename = string.Format("bg_{0:D}", index);
        string path = string.Format("Backgrounds/{0}", filename);
        if (backgroundObject && backgroundObject.name == filename)
        {
            Debug.Log("Resource is same");
            return;
        }
        if (backgroundObject)
        {
            // The old background is unloaded before the new load, so only one is held.
            Resources.UnloadAsset(backgroundObject);
        }
        backgroundObject = Resources.Load(path);
        backgroundRawImage.texture = backgroundObject as Texture;
    }

    void UpdateScoreDisplay()
    {
        var gd = GameData.Instance;
        // Shows, for example, "30 / 120".
        scoreText.text = string.Format("{0} / {1}", gd.TotalScore, gd.TargetScore);
        // The float cast keeps the ratio fractional: 30 / 120 gives 0.25, not 0.
        expImage.fillAmount = (float)gd.TotalScore / gd.TargetScore;
    }

    /// <summary>
    /// Opens the "Opening" modal with this object as its target; BGM changes only when a file is
    /// given, and game clear passes none.
    /// </summary>
    void ShowScrollScenario(string filename, bool isOpening, string bgFilename, string bgmFilename = null)
    {
        var vm = ViewManager.Instance;
        vm.LoadModalView("Opening", new Dictionary<string, object>
            {
                { "filename", filename },
                { "target", this.gameObject },
                { "bgFilename", bgFilename },
                { "isOpening", isOpening }
            });
        if (bgmFilename != null)
        {
            GameSystem.Instance.PlayBgm(bgmFilename);
        }
    }

    void Reload()
    {
        var gd = GameData.Instance;
        int level = gd.Level;
        UpdateBackground(level);

        // reload item
        string itemPath = string.Format("Items/item_{0:D}", level);
        var rawImage = pointTemplate.GetComponent<RawImage>();
        rawImage.texture = Resources.Load<Texture2D>(itemPath);

        // Existing clones get the same level texture as the template.
        foreach (int id in pointMap.Keys)
        {
            pointMap[id].GetComponent<RawImage>().texture = rawImage.texture;
        }
    }

    /// <summary>
    /// Reloads the level's art, refreshes the score and restarts the stage BGM.
    /// </summary>
    void StageReflesh()
    {
        Reload();
        UpdateScoreDisplay();
        GameSystem.Instance.PlayStageBgm(GameData.Instance.Level);
    }

    #region Character Action

    /// <summary>
    /// Sequence: move to the centre, blink three times (0.3 s hidden, 0.3 s shown, 1.8 s in all),
    /// hide for 1 s, call charaChangeFinishAction, wait 1.5 s, clear runningEvent, then call
    /// eventFinishAction. The animation lock set here is released in OnDialogClose.
    /// </summary>
    IEnumerator StartLevelUpAction(UnityAction charaChangeFinishAction, UnityAction eventFinishAction)
    {
        runningEvent = true;

        character.SetLockAnimation(true);

        bool movingChara = true;
        character.MoveTo(Vector3.zero, () =>
        {
        }, () =>
        {
            movingChara = false;
        }, true);
        // Polled each frame until MoveTo's second callback clears movingChara.
        yield return new WaitWhile(() => movingChara);

        for (int i = 0; i < 3; i++)
        {
            character.SetVisible(false);
            yield return new WaitForSeconds(0.3f);
            character.SetVisible(true);
            yield return new WaitForSeconds(0.3f);
        }

        character.SetVisible(false);
        yield return new WaitForSeconds(1f);
        character.SetVisible(true);

        charaChangeFinishAction.Invoke();

        yield return new WaitForSeconds(1.5f);

        runningEvent = false;
        eventFinishAction.Invoke();
    }

    #endregion

    /// <summary>
    /// Syncs at once on resume instead of waiting for the next repeat.
    /// </summary>
    void OnApplicationResume()
    {
        UpdateObjectPositions();
    }

    #region Button Event

    void OnLoveClick()
    {
        if (runningEvent || runningPoint)
        {
            return;
        }

        // Short-circuit: GiveLoveItem is not called during the cooldown.
        if (loveItemWatingSecs <= 0f && GameData.Instance.GiveLoveItem())
        {
            GameSystem.Instance.GetService<AudioService>().Play("se_love");
            loveItemWatingSecs = 2f;
        }
    }

    void OnMenuClick()
    {
        if (runningEvent)
        {
            return;
        }

        ViewManager.Instance.LoadModalView("Menu");
        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }

    #endregion

    #region GameData Event

    // GameData.Instance.OnUpdateScore
    void Data_OnUpdateScore(int newScore)
    {
        UpdateScoreDisplay();
    }

    void LevelUpSequenceAction()
    {
        // Stop BGM
        GameSystem.Instance.StopBgm();

        // Stops the BGM, then runs the level-up animation, reloads the character graphic, and
        // opens the Diary modal at the end.
        StartCoroutine(StartLevelUpAction(() =>
            {
                character.ReloadGraphic(true);
                GameSystem.Instance.GetService<AudioService>().Play("se_levelup_effect");
            }, // level up
            () =>
            {
                // Selector
                var vm = ViewManager.Instance;
                vm.LoadModalView("Diary", new Dictionary<string, object>
                    {
                        { "scenario", true },
                        { "target", this.gameObject }
                    });
            } // finish
        ));
    }

    // GameData.Instance.OnLevelUp
    void GameData_Instance_OnLevelUp(int newLevel)
    {
        // Levels above 6 open the Ending view; otherwise a flag such as "PP_LEVEL_3" = 1 is saved
        // and the level-up sequence runs.
        if (newLevel > 6)
        {
            var vm = ViewManager.Instance;
            vm.LoadModalView("Ending", null);
        }
        else
        {
            PlayerPrefs.SetInt(string.Format("PP_LEVEL_{0}", newLevel), 1);
            PlayerPrefs.Save();

            LevelUpSequenceAction();
        }

        // The tutorial arrows are hidden in both branches.
        EndTutorial();
    }

    void Data_OnSelectEnding(int newLevel)
    {
        Debug.Log("Select ending");

        // Runs the same sequence but saves no PlayerPrefs flag.
        LevelUpSequenceAction();
    }

    void GameData_OnGameClear()
    {
        Debug.Log("Game clear");

        // Level 4 gives "scenario_4_ending" and "bg_4_ending".
        string filename = string.Format("scenario_{0}_ending", GameData.Instance.Level);
        string bgFilename = string.Format("bg_{0}_ending", GameData.Instance.Level);

        ShowScrollScenario(filename, false, bgFilename);

        // No BGM file was passed above, so the stage BGM is played here.
        GameSystem.Instance.PlayStageBgm(GameData.Instance.Level);
    }

    void GameData_OnDisplayAd()
    {
        Debug.Log("ShowAd");
    }

    #endregion

    #region Event Handle

    // 台詞を読み終わった時
    void OnDialogClose()
    {
        // Releases the lock set by StartLevelUpAction.
        character.SetLockAnimation(false);

        // Reflesh
        StageReflesh();
    }

    void OnOpeningClose()
    {
        GameSystem.Instance.PlayStageBgm(GameData.Instance.Level);
    }

    void OnEndingClose()
    {
        // Data is reset before the graphic reload and refresh, so both show the restarted state.
        GameData.Instance.ResetAllData();
        character.ReloadGraphic(true);
        StageReflesh();
    }

    void OnReviewClick()
    {
        // Ignored during level-up, like the menu button.
        if (runningEvent)
        {
            return;
        }

        ViewManager.Instance.LoadModalView("Review");
        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }

    #endregion
}
