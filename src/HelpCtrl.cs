/*
 * Three-page help carousel driven by a CenterOnChild scroller. Start uses the bound "Cell" and
 * "Dot" objects as page 0 and clones each twice under the same parents for pages 1 and 2. The cell
 * clones get sprites Helps/help_1 and Helps/help_2, and the dot Images are kept in page order.
 * When the scroller stops, it calls OnScrollChangeFinish, which shows Left only past page 0 and
 * Right only before page 2, and highlights the current dot. OnActive jumps back to page 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HelpCtrl : BaseCtrl
{
    /// <summary>
    /// Entry i is the dot for page i; SetCurrentDot expects exactly three entries.
    /// </summary>
    List<Image> dotList = new List<Image>();
    GameObject cell;
    CenterOnChild coc;

    Sprite dotSprite;
    Sprite dotCurrentSprite;

    void Start()
    {
        dotSprite = Resources.Load<Sprite>("Helps/dot");
        dotCurrentSprite = Resources.Load<Sprite>("Helps/dot_current");

        coc = this.GetBindingObject<CenterOnChild>("Scroll");
        coc.OnChangeFinish = OnScrollChangeFinish;

        // 配置
        cell = this.GetBindingObject<Transform>("Cell").gameObject;
        GameObject dot = this.GetBindingObject<Transform>("Dot").gameObject;

        for (int i = 0; i < 3; i++)
        {
            GameObject addCell = cell;
            GameObject addDot = dot;
            if (i > 0)
            {
                // Clones are made from the original, which keeps its scene sprite as page 0;
                // SetParent with false keeps local layout values rather than world position.
                addCell = GameObject.Instantiate(cell);
                addCell.transform.SetParent(cell.transform.parent, false);

                Image img = addCell.GetComponent<Image>();
                img.sprite = Resources.Load<Sprite>(string.Format("Helps/help_{0}", i));

                addDot = GameObject.Instantiate(dot);
                addDot.transform.SetParent(dot.transform.parent, false);
            }

            dotList.Add(addDot.GetComponent<Image>());
        }
    }

    public override void OnActive(object data)
    {
        base.OnActive(data);

        // Left is hidden here directly because page 0 has nothing before it; Right keeps whatever
        // state it had.
        this.GetBindingObject<CenterOnChild>("Scroll").Jump(0);

        this.GetBindingObject<Button>("Button_Left").gameObject.SetActive(false);
    }

    /// <summary>
    /// ドットの配色を更新
    /// </summary>
    /// <param name="index"></param>
    void SetCurrentDot(int index)
    {
        for (int i = 0; i < 3; i++)
        {
            dotList[i].sprite = (i == index) ? dotCurrentSprite : dotSprite;
        }
    }

    private void OnMenuCloseClick()
    {
        ViewManager.Instance.UnloadModalView("Help");
        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }

    private void OnLeftClick()
    {
        GameSystem.Instance.GetService<AudioService>().Play("se_button");
        this.GetBindingObject<CenterOnChild>("Scroll").Prev();
    }

    private void OnRightClick()
    {
        GameSystem.Instance.GetService<AudioService>().Play("se_button");
        this.GetBindingObject<CenterOnChild>("Scroll").Next();
    }

    /// <summary>
    /// 現在のページ変更
    /// </summary>
    /// <param name="index"></param>
    void OnScrollChangeFinish(int index)
    {
        this.GetBindingObject<Button>("Button_Left").gameObject.SetActive(0 < index);
        this.GetBindingObject<Button>("Button_Right").gameObject.SetActive(index < 2);

        SetCurrentDot(index);
    }
}
