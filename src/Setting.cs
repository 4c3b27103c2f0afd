/// <summary>
/// ゲーム設定
/// </summary>
public static class Setting
{
    /// <summary>
    /// The score target of levels 0 to 9.
    /// </summary>
    public static readonly int[] ScoreTable = { 20, 50, 80, 120, 160, 200, 250, 300, 300, 300 };
}
