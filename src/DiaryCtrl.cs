/*
 * Diary view that shows one unlocked scenario at a time: its title, body text and character image.
 * OnActive reads optional settings (scenario mode, a GameObject to notify on close, a forced
 * scenario number). It rebuilds the list of unlocked numbers from PP_LEVEL_<n> keys, picks the
 * entry matching the current GameData level and shows it with LoadScenario. Left and Right step
 * selectIndex through that list and call LoadScenario again, which also decides arrow visibility.
 * selectIndex and currentNumber live on the component, so they carry over between activations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DiaryCtrl : BaseCtrl
{
    /// <summary>
    /// When true, the Left and Right arrows stay hidden.
    /// </summary>
    private bool isScenarioMode;
    /// <summary>
    /// Receives "OnDialogClose" when the view closes; stays null when no "target" entry is passed,
    /// as when the menu opens the diary.
    /// </summary>
    private GameObject dialogFinishTarget;
    private int selectIndex;

    /// <summary>
    /// Scenario number forced by the "specificNumber" setting; -1 means none. It changes what is
    /// loaded but not selectIndex.
    /// </summary>
    private int specificNumber = -1;
    /// <summary>
    /// Number now on screen, -1 until the first load; it survives between activations.
    /// </summary>
    private int currentNumber = -1;

    /// <summary>
    /// Unlocked numbers in ascending order, from 0 to 9.
    /// </summary>
    List<int> releaseDiaryList = new List<int>();

    public override void OnActive(object data)
    {
        base.OnActive(data);

        this.isScenarioMode = false;
        this.dialogFinishTarget = null;
        specificNumber = -1;

        // シナリオモード
        if (data != null && data is Dictionary<string, object>)
        {
            // A dictionary passed here must hold "scenario" as a bool, or the cast throws.
            this.isScenarioMode = (bool)(data as Dictionary<string, object>)["scenario"];
            if ((data as Dictionary<string, object>).ContainsKey("target"))
            {
                this.dialogFinishTarget = (GameObject)(data as Dictionary<string, object>)["target"];
            }

            if ((data as Dictionary<string, object>).ContainsKey("specificNumber"))
            {
                specificNumber = (int)(data as Dictionary<string, object>)["specificNumber"];
            }
        }

        this.releaseDiaryList.Clear();
        // Probes PP_LEVEL_0 to PP_LEVEL_9; the GameData constructor writes PP_LEVEL_0, so once
        // GameData exists the list holds at least 0.
        for (int i = 0; i < 10; i++)
        {
            var result = PlayerPrefs.HasKey("PP_LEVEL_" + i);
            if (result)
            {
                this.releaseDiaryList.Add(i);
            }
        }

        Debug.Log("isScenarioMode : " + isScenarioMode);

        // スクロールを一番先頭へ
        var scrollRect = this.GetBindingObject<ScrollRect>("ContentScroll");
        scrollRect.normalizedPosition = Vector2.one;

        // シナリオモードなら矢印を非表示に
        this.GetBindingObject<Button>("Button_Left").gameObject.SetActive(this.isScenarioMode == false);
        this.GetBindingObject<Button>("Button_Right").gameObject.SetActive(this.isScenarioMode == false);

        // If the current level is not in the list, selectIndex keeps its value from the last
        // activation (0 the first time).
        for (int i = 0; i < this.releaseDiaryList.Count; i++)
        {
            if (this.releaseDiaryList[i] == GameData.Instance.Level)
            {
                this.selectIndex = i;
                break;
            }
        }
        // Example: list [0, 1, 7] with level 1 gives selectIndex 1 and number 1, unless
        // specificNumber replaces it.
        int number = this.releaseDiaryList[this.selectIndex];
        if (specificNumber > -1)
        {
            number = specificNumber;
        }
        this.LoadScenario(number);

        // Example: LevelUpCount 3 gives 3 / 7 * 100 = 42.86, floored to 42; from the seventh
        // level-up on, the display is capped at 100.
        var progress = (GameData.Instance.LevelUpCount / 7.0f) * 100.0f;

        var progressText = this.GetBindingObject<Text>("EvolutionProgress");
        progressText.text = string.Format("{0} {1}%", Localization.Get("EVOLVE"), Mathf.Min(100, Mathf.FloorToInt(progress)));
    }

    private void LoadScenario(int number)
    {
        // Example: with list [0, 2, 5], number 0 hides Left and shows Right, and number 5 does the
        // reverse.
        bool isMin = this.releaseDiaryList[0] == number;
        bool isMax = this.releaseDiaryList[this.releaseDiaryList.Count - 1] == number;

        // シナリオモードなら矢印を非表示に
        this.GetBindingObject<Button>("Button_Left").gameObject.SetActive(isMin == false && this.isScenarioMode == false);
        this.GetBindingObject<Button>("Button_Right").gameObject.SetActive(isMax == false && this.isScenarioMode == false);

        // The arrows above are updated even when the reload is skipped, so pressing at either end
        // still refreshes them.
        if (this.currentNumber == number)
        {
            Debug.Log("同じシナリオ");
            return;
        }
        this.currentNumber = number;

        // The asset is looked up under the localized resource folder as "scenario_<number>".
        var filename = string.Format("scenario_{0}", number);
        var path = string.Format("{0}/{1}", Localization.ResourcePath, filename);
        var textAsset = Resources.Load<TextAsset>(path);
        var parser = new ScenarioParser(textAsset.text);

        this.GetBindingObject<Text>("Title").text = parser.Title;
        this.GetBindingObject<Text>("Content").text = parser.Content;
        var rawImage = this.GetBindingObject<RawImage>("Character");
        // {0:D} writes the number as plain digits, so 3 loads "Characters/c3_0".
        rawImage.texture = Resources.Load<Texture2D>(string.Format("Characters/c{0:D}_0", number));
        rawImage.SetNativeSize();

        // スクロールを一番上へ
        var scrollRect = this.GetBindingObject<ScrollRect>("ContentScroll");
        scrollRect.normalizedPosition = Vector2.one;

        // ノベルゲーム形式の場合はシナリオアセットのアンロードを行う
        Resources.UnloadAsset(textAsset);
    }

    /// <summary>
    /// SNS投稿
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    private IEnumerator Share(string fileName = null)
    {
        // When fileName is null, no image is fetched and Share gets a null image path; both share
        // buttons call it that way.
        string streamAssetsImagePath = null;
        if (fileName != null)
        {
            // streamingAssetsPath can be a URL inside the package on some platforms, such as
            // Android, so the bytes are fetched with WWW and written under temporaryCachePath to
            // give the share call a real file.
            string filePath = Application.streamingAssetsPath + "/" + fileName;


            // 使いたい画像のパスを生成
            streamAssetsImagePath = filePath;

            // 生成したパスからファイルを取得
            WWW www = new WWW(streamAssetsImagePath);
            yield return www;

            // Application.temporaryCachePathはキャッシュの一時データの保存場所
            // そこに同じディレクトリ構造を作り、ファイルを作る
            string imagePath = Application.temporaryCachePath + "/" + fileName;
            System.IO.File.WriteAllBytes(imagePath, www.bytes);
            streamAssetsImagePath = imagePath;
        }

        SocialConnector.SocialConnector.Share(string.Empty, "https://app.example/landing", streamAssetsImagePath);
    }

    private void OnTwitterClick()
    {
        StartCoroutine(Share());
    }

    private void OnFacebookClick()
    {
        StartCoroutine(Share());
    }

    private void OnMenuCloseClick()
    {
        // Unloads first, then plays the sound and notifies dialogFinishTarget if one was given.
        ViewManager.Instance.UnloadModalView("Diary");
        GameSystem.Instance.GetService<AudioService>().Play("se_button");

        // メニュー以外であれば
        if (this.dialogFinishTarget != null)
        {
            this.dialogFinishTarget.SendMessage("OnDialogClose");
        }
    }

    private void OnLeftClick()
    {
        // Clamped at 0; pressing Left at the first entry reloads nothing, because LoadScenario
        // skips the number already shown.
        this.selectIndex = Mathf.Max(0, this.selectIndex - 1);
        this.LoadScenario(this.releaseDiaryList[this.selectIndex]);

        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }

    private void OnRightClick()
    {
        // Clamped at the last index, so Right at the end also reloads nothing.
        this.selectIndex = Mathf.Min(this.releaseDiaryList.Count - 1, this.selectIndex + 1);
        this.LoadScenario(this.releaseDiaryList[this.selectIndex]);

        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }
}
