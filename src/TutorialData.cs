using UnityEngine;

/// <summary>
/// チュートリアルデータ
/// </summary>
public class TutorialData
{
}
