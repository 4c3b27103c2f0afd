/*
 * Main menu modal. Each navigation button closes the menu and opens another modal (Diary,
 * EndingSelect, Term or Help) with null data, so DiaryCtrl opens outside scenario mode and with no
 * close target. Opening and closing each show an interstitial ad on every second time, counted
 * separately. Share posts the landing address with no image, using the same coroutine pattern as
 * DiaryCtrl, and Review opens that address.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class MenuCtrl : BaseCtrl
{
    /// <summary>
    /// Both counters start at 0 and are counted down before each test.
    /// </summary>
    private int openInterstitialCount;
    private int closeInterstitialCount;

    public override void OnActive(object data)
    {
        base.OnActive(data);

        // openで２回に１回
        if ((--this.openInterstitialCount % 2) == 0)
        {
            this.ShowInterstitial();
            this.openInterstitialCount = 2;
        }
    }

    /// <summary>
    /// SNS投稿
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    private IEnumerator Share(string fileName = null)
    {
        string streamAssetsImagePath = null;
        if (fileName != null)
        {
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

    private void OnMenuCloseClick()
    {
        GameSystem.Instance.GetService<AudioService>().Play("se_button");
		// The menu is unloaded before the close counter is checked, so the ad appears after the
		// menu is gone.
		ViewManager.Instance.UnloadModalView("Menu");

        if ((--this.closeInterstitialCount % 2) == 0)
        {
            this.ShowInterstitial();
            this.closeInterstitialCount = 2;
        }
    }

    private void ShowInterstitial()
    {
        AdManager.Instance.ShowInterstitial();
    }

    /// <summary>
    /// Only logs; no view is opened.
    /// </summary>
    private void OnItemClick()
    {
        Debug.Log("Item");
    }

    private void OnDiaryClick()
    {
        ViewManager.Instance.UnloadModalView("Menu");

        ViewManager.Instance.LoadModalView("Diary", null);

        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }

    private void OnEndingClick()
    {
        ViewManager.Instance.UnloadModalView("Menu");

        ViewManager.Instance.LoadModalView("EndingSelect", null);

        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }

    private void OnTermClick()
    {
        ViewManager.Instance.UnloadModalView("Menu");

        ViewManager.Instance.LoadModalView("Term", null);

        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }

    private void OnReviewClick()
    {
        Application.OpenURL("https://app.example/landing");
    }

    private void OnShareClick()
    {
        StartCoroutine(Share());
    }

    private void OnHelpClick()
    {
        ViewManager.Instance.UnloadModalView("Menu");

        ViewManager.Instance.LoadModalView("Help", null);

        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }
}
