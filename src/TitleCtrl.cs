/*
 * Title screen: shows the current language on the Lang button; a screen tap loads the Play view;
 * the language button toggles English and Japanese; the ad buttons show ads; reset wipes saved
 * data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class TitleCtrl : BaseCtrl
{
    void Start()
    {
        // load lang
        UpdateLangDisplay();
    }

    #region Button Event

    void OnScreenClick()
    {
        var vm = ViewManager.Instance;
        vm.LoadView("Play");
    }

    void OnResetClick()
    {
        // Clears PlayerPrefs and restarts GameData, then reloads scene 0 after one second.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        GameData.Restart();

        Debug.Log("Reset data");

        StartCoroutine(StartRestart());
    }

    void OnLangClick()
    {
        // Any language other than English switches to English.
        if (Localization.CurrentLanguage == "English")
        {
            Localization.Change(SystemLanguage.Japanese);
        }
        else
        {
            Localization.Change(SystemLanguage.English);
        }

        UpdateLangDisplay();
    }

    void OnAdClick()
    {
        AdManager.Instance.ShowInterstitial();
    }

    void OnAdRewardClick()
    {
        AdManager.Instance.ShowRewardMoview();
    }

    #endregion

    void UpdateLangDisplay()
    {
        var lang = GetButtonObject("Lang");
        var text = lang.GetComponentInChildren<Text>();
        text.text = Localization.CurrentLanguage;
    }

    IEnumerator StartRestart()
    {
        yield return new WaitForSeconds(1f);

        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }
}
