/*
 * Plays a text crawl for the opening or an ending. OnActive loads the named scenario text and
 * background, and LoadScenario places the text just below the viewport and starts scrolling.
 * Update moves it up 128 units per second until it has travelled the text's height, waits two
 * seconds, then closes. It closes the same way as the close button, which tells the target
 * GameObject whether an opening or an ending finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpeningCtrl : BaseCtrl
{
    private Text content;
    private bool scrolling;
    private float scrollPosition;
    private float contentHeight;
    private bool isOpening;

    private GameObject dialogFinishTarget;

    public override void OnActive(object data)
    {
        base.OnActive(data);

        // data must be a dictionary holding "isOpening", "target", "filename" and "bgFilename";
        // EndingSelectCtrl passes all four.
        var param = data as Dictionary<string, object>;
        this.isOpening = (bool)param["isOpening"];
        this.dialogFinishTarget = (GameObject)param["target"];
        var filename = (string)param["filename"];

        this.LoadScenario(filename);

        var bgFilename = (string)param["bgFilename"];
        var bg = this.GetBindingObject<RawImage>("Decoration");
        var url = string.Format("Backgrounds/{0}", bgFilename);
        bg.texture = Resources.Load(url) as Texture;
    }

    private void Update()
    {
        if (this.scrolling == false)
        {
            return;
        }

        // Example: with a viewport 800 tall and text 1600 tall, going from -800 to 1600 takes 2400
        // / 128 = 18.75 s, followed by the 2 s wait.
        this.scrollPosition += Time.deltaTime * 128.0f;
        this.content.rectTransform.anchoredPosition = new Vector2(0, scrollPosition);

        this.contentHeight = this.content.rectTransform.rect.height;
        if (this.scrollPosition >= this.contentHeight)
        {
            this.scrolling = false;
            this.StartCoroutine(this.StartFinishScroll());
        }
    }

    private void LoadScenario(string filename)
    {
        var path = string.Format("{0}/{1}", Localization.ResourcePath, filename);
        var textAsset = Resources.Load<TextAsset>(path);
        var parser = new ScenarioParser(textAsset.text);
        scrollPosition = -GetBindingObject<RectTransform>("Viewport").rect.height;
        this.content = this.GetBindingObject<Text>("Content");
        this.content.text = parser.Content;
        this.content.rectTransform.anchoredPosition = new Vector2(0, scrollPosition);

        // オープニングはこれ以上見れないのでアセットを破棄
        Resources.UnloadAsset(textAsset);

        this.scrolling = true;
    }

    private void OnMenuCloseClick()
    {
        ViewManager.Instance.UnloadModalView("Opening");

        // オープニングであれば
        if (this.isOpening)
        {
            // Only the opening path saves PP_OPENING, through FinishOpening.
            this.dialogFinishTarget.SendMessage("OnOpeningClose");
            GameData.Instance.FinishOpening();
            return;
        }

        this.dialogFinishTarget.SendMessage("OnEndingClose");
    }

    /// <summary>
    /// 2秒待ってから終了する
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartFinishScroll()
    {
        yield return new WaitForSeconds(2.0f);

        this.OnMenuCloseClick();
    }
}
