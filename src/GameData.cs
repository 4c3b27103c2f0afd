/*
 * Holds the player's saved progress in a singleton created on first use: score toward the current
 * level's target, level, level-up count, up to three hearts with a 180-second refill timer, and up
 * to eight wandering points. The constructor runs LoadData, which uses the time since the last
 * SaveData stamp to add points and refill hearts. Catching a point or giving a heart adds score
 * through AddScore, which clamps at TargetScore and calls LevelUp. LevelUp, Ending and
 * ResetAllData write level and score to PlayerPrefs at once; hearts, point count and level-up
 * count are stored only by SaveData. Listeners learn of changes through the events.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ゲームデータ
/// </summary>
public class GameData
{
    /// <summary>
    /// AddScore, LevelUp and Ending call Invoke on these directly, so a handler must be attached
    /// before those run.
    /// </summary>
    public event UnityAction<int> OnUpdateScore;
    public event UnityAction<int> OnLevelUp;
    public event UnityAction<int> OnSelectEnding;
    public event UnityAction OnGameClear;
    public event UnityAction OnDisplayAd;

    private const string PP_OPENING = "PP_OPENING";
    private const string PP_TOTAL_SCORE = "PP_TOTAL_SCORE";
    private const string PP_POINT_COUNT = "PP_POINT_COUNT";
    private const string PP_LOVE_COUNT = "PP_LOVE_COUNT";
    private const string PP_TICKS = "PP_TICKS";
    private const string PP_LEVEL = "PP_LEVEL";
    private const string PP_LEVELUP_COUNT = "PP_LEVELUP_COUNT";

    private static GameData instance;
    private int pointCatchCount;

    /// <summary>
    /// Eight slots; null marks an empty slot, and CreatePoint fills the first one.
    /// </summary>
    private PointData[] points = new PointData[8];

    public PointData[] Points { get { return this.points; } }
    public bool IsOpening { get; private set; }
    public int Level { get; private set; }
    public int TotalScore { get; private set; }
    /// <summary>
    /// Setting.ScoreTable is indexed by Level, which Ending can set as high as 9.
    /// </summary>
    public int TargetScore { get { return Setting.ScoreTable[this.Level]; } }
    public int LoveItem { get; private set; }
    public float LoveItemRecoverTime { get; private set; }
    public int LevelUpCount { get; private set; }

    /// <summary>
    /// Starts the heart timer at a full 180 seconds, then loads saved state, places points and
    /// restores hearts for the time since the last save.
    /// </summary>
    public GameData()
    {
        // Written on every construction, so diary entry 0 is always unlocked for DiaryCtrl's
        // PP_LEVEL_<n> scan.
        PlayerPrefs.SetInt("PP_LEVEL_0", 1);
        PlayerPrefs.Save();
        this.LoveItemRecoverTime = 180.0f;
        this.LoadData();
    }

    public static GameData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameData();
            }

            return instance;
        }
    }

    /// <summary>
    /// Replaces the singleton and reloads from PlayerPrefs; handlers attached to the old instance's
    /// events stay with it.
    /// </summary>
    public static void Restart()
    {
        instance = new GameData();
    }

    /// <summary>
    /// ポイントの位置を更新する
    /// </summary>
    public void UpdatePoints()
    {
        // Fills at most one empty slot per call, then moves each existing point one random step.
        this.CreatePoint();
        this.SetupNextDistinationOfExistsPoint();
    }

    /// <summary>
    /// Example: 1 heart, timer 180, time 400: the timer drops to -220, giving 2 hearts, timer 180
    /// and time 220; then -40 gives 3 hearts and stops. With time 100 and timer 180, the timer just
    /// drops to 80.
    /// </summary>
    public void UpdateLoveItem(float time)
    {
        // 回数が３以上なら回復しない
        if (this.LoveItem >= 3)
        { 
            return;
        }

        while (time > 0)
        {
            this.LoveItemRecoverTime -= time;
            if (this.LoveItemRecoverTime <= 0.0f)
            {
                this.LoveItemRecoverTime = 180.0f;
                this.LoveItem = Mathf.Min(this.LoveItem + 1, 3);

                if (this.LoveItem >= 3)
                {
                    break;
                }
            }

            // Each pass uses up a full 180 s of time, whether or not a heart was gained.
            time -= 180.0f;
        }
    }

    /// <summary>
    /// Frees the slot holding that Id and adds 5 points; an unknown Id does nothing.
    /// </summary>
    public void CatchPoint(int id)
    {
        for (int i = 0; i < this.points.Length; i++)
        {
            var data = this.points[i];
            if (data == null)
            {
                continue;
            }

            if (data.Id == id)
            {
                this.points[i] = null;
                this.pointCatchCount++;

                // スコアを追加
                this.AddScore(5);
                break;
            }
        }
    }

    /// <summary>
    /// Returns false and changes nothing when no hearts are left; otherwise spends one for 30
    /// points.
    /// </summary>
    public bool GiveLoveItem()
    {
        if (this.LoveItem > 0)
        {
            this.LoveItem--;
            this.AddScore(30);
            return true;
        }

        return false;
    }

    public void LoadData()
    {
        this.IsOpening = PlayerPrefs.GetInt(PP_OPENING, 0) == 1;
        this.TotalScore = PlayerPrefs.GetInt(PP_TOTAL_SCORE, 0);
        // A first run starts with 3 hearts.
        this.LoveItem = PlayerPrefs.GetInt(PP_LOVE_COUNT, 3);
        this.Level = PlayerPrefs.GetInt(PP_LEVEL, 0);
        this.LevelUpCount = PlayerPrefs.GetInt(PP_LEVELUP_COUNT, 0);

        // ポイントカウント
        int count = PlayerPrefs.GetInt(PP_POINT_COUNT, 0);

        // 経過秒数に合わせてポイントを配置し、
        // 経過秒数分のハート回復処理をする。
        long lastSeconds = this.CalcProcessSecondsFromLast();

        // One new point per 5 s elapsed, rounded: 23 s gives 4.6, rounded to 5; with 2 saved
        // points that is min(7, 8) = 7. Positions are not saved, so every point starts at a new
        // random spot.
        int pointAppear = Mathf.RoundToInt(lastSeconds / 5.0f);

        count = Mathf.Min(count + pointAppear, this.points.Length);
        for (int i = 0; i < count; i++)
        {
            this.CreatePoint();
        }

        // ハートを回復
        this.UpdateLoveItem(lastSeconds);
    }

    /// <summary>
    /// Level is not written here; LevelUp, Ending and ResetAllData store it.
    /// </summary>
    public void SaveData()
    {
        int count = 0;
        for (int i = 0; i < this.points.Length; i++)
        {
            if (this.points[i] != null)
            {
                count++;
            }
        }


        PlayerPrefs.SetInt(PP_TOTAL_SCORE, this.TotalScore);
        PlayerPrefs.SetInt(PP_LOVE_COUNT, this.LoveItem);
        PlayerPrefs.SetInt(PP_POINT_COUNT, count);
        PlayerPrefs.SetInt(PP_LEVELUP_COUNT, this.LevelUpCount);

        // The UTC tick stamp is the start point that CalcProcessSecondsFromLast measures from on
        // the next load.
        PlayerPrefs.SetString(PP_TICKS, System.DateTime.UtcNow.Ticks.ToString());

        PlayerPrefs.Save();

    }

    /// <summary>
    /// 合計スコアを増やす
    /// </summary>
    /// <param name="value"></param>
    private void AddScore(int value)
    {
        this.TotalScore += value;
        // Example: target 100, score 90, +30 gives 120, clamped to 100 and reported, then LevelUp
        // resets the score to 0.
        if (this.TotalScore < this.TargetScore)
        {
            this.OnUpdateScore.Invoke(this.TotalScore);
        }
        else
        {
            this.TotalScore = this.TargetScore;
            this.OnUpdateScore.Invoke(this.TotalScore);

            this.LevelUp();
        }
    }

    /// <summary>
    /// Ticks are 100 ns units, so dividing by TicksPerSecond gives whole seconds. With no stamp
    /// saved yet, the result is 0.
    /// </summary>
    private long CalcProcessSecondsFromLast()
    {
        long seconds = 0;
        string ticks = PlayerPrefs.GetString(PP_TICKS);
        if (!string.IsNullOrEmpty(ticks))
        {
            long lastTicks = long.Parse(ticks);
            seconds = System.DateTime.UtcNow.Ticks - lastTicks;
            seconds /= System.TimeSpan.TicksPerSecond;
        }
        return seconds;
    }

    public void FinishOpening()
    {
        PlayerPrefs.SetInt(PP_OPENING, 1);
        PlayerPrefs.Save();

        this.IsOpening = true;
    }

    public void LevelUp()
    {
        this.TotalScore = 0;

        this.LevelUpCount++;

        // ゲームクリア？
        if (this.Level > 6)
        {
            this.OnGameClear.Invoke();
            return;
        }

        // レベル追加
        this.Level = Mathf.Min(this.Level + 1, 7);
        PlayerPrefs.SetInt(PP_TOTAL_SCORE, this.TotalScore);
        PlayerPrefs.SetInt(PP_LEVEL, this.Level);
        PlayerPrefs.Save();

        this.OnLevelUp.Invoke(this.Level);
    }

    /// <summary>
    /// Level capped at 9; the PP_LEVEL_&lt;level&gt; key marks the ending as seen for DiaryCtrl and
    /// EndingSelectCtrl.
    /// </summary>
    public void Ending(int targetLevel)
    {
        this.IsOpening = false;
        this.TotalScore = 0;
        this.Level = Mathf.Min(targetLevel, 9);
        PlayerPrefs.SetInt("PP_LEVEL_" + this.Level, 1);
        PlayerPrefs.SetInt(PP_TOTAL_SCORE, this.TotalScore);
        PlayerPrefs.SetInt(PP_LEVEL, this.Level);
        PlayerPrefs.Save();

        this.OnSelectEnding.Invoke(this.Level);
    }

    /// <summary>
    /// LevelUpCount, hearts, points and the PP_LEVEL_&lt;n&gt; keys are left as they are.
    /// </summary>
    public void ResetAllData()
    {
        this.IsOpening = false;
        this.TotalScore = 0;
        this.Level = 0;
        PlayerPrefs.SetInt(PP_TOTAL_SCORE, this.TotalScore);
        PlayerPrefs.SetInt(PP_LEVEL, this.Level);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns false when all eight slots are taken.
    /// </summary>
    private bool CreatePoint()
    {
        for (int i = 0; i < this.points.Length; i++)
        {
            var data = this.points[i];
            if (data == null)
            {
                this.points[i] = new PointData();
                return true;
            }
        }

        return false;
    }

    private void SetupNextDistinationOfExistsPoint()
    {
        // データを更新する
        for (int i = 0; i < this.points.Length; i++)
        {
            var data = this.points[i];
            if (data != null)
            {
                data.UpdatePosition();
            }
        }
    }
}

/// <summary>
/// ポイントのデータ
/// </summary>
public class PointData
{
    private const int AREA = 50;
    private const int AREA_MOVE = 15;
    private const int AREA_WIDTH = 250;
    private const int AREA_HEIGHT = 300;

    /// <summary>
    /// Shared by all points, so Ids start at 1 and stay unique for the whole process, even across
    /// Restart.
    /// </summary>
    private static int incrementedId;

    public int Id { get; private set; }
    public Vector2 Position { get; private set; }

    public PointData()
    {
        this.Id = ++incrementedId;
        // Starts within ±250 horizontally and ±300 vertically of the origin.
        this.Position = new Vector2(
            Random.Range(-1.0f, 1.0f) * AREA_WIDTH,
            Random.Range(-1.0f, 1.0f) * AREA_HEIGHT
        );
    }

    public void UpdatePosition()
    {
        // The int overload of Random.Range excludes its upper bound, so each axis moves from -75
        // to +60 in steps of 15.
        var position = this.Position + new Vector2(Random.Range(-5, 5) * AREA_MOVE, Random.Range(-5, 5) * AREA_MOVE);
        if (Mathf.Abs(position.x) > AREA_WIDTH || Mathf.Abs(position.y) > AREA_HEIGHT)
        {
            // A move that leaves the area is replaced by a 30-unit pull toward the origin: (240,
            // 0) plus (60, 0) gives 300 > 250, so the point goes to (210, 0) instead.
            position = this.Position - this.Position.normalized * AREA * 0.6f;
        }

        this.Position = position;
    }
}
