/*
 * Replay menu for the three endings. OnActive enables each ending button, with the on sprite, only
 * when the matching PP_LEVEL_7, 8 or 9 key has been saved; GameData.Ending writes those keys.
 * Picking an ending opens the "Opening" view in ending mode with that ending's text and
 * background. This GameObject is passed as the target that receives OnEndingClose, and then this
 * view closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EndingSelectCtrl : BaseCtrl
{
    [SerializeField]
    private Sprite imageOn;

    [SerializeField]
    private Sprite imageOff;

    public override void OnActive(object data)
    {
        base.OnActive(data);

        this.SetupButton("Button_Ending1", PlayerPrefs.HasKey("PP_LEVEL_" + 7));
        this.SetupButton("Button_Ending2", PlayerPrefs.HasKey("PP_LEVEL_" + 8));
        this.SetupButton("Button_Ending3", PlayerPrefs.HasKey("PP_LEVEL_" + 9));
    }

    private void SetupButton(string key, bool enabled)
    {
        // The key is looked up in bindingMap, so the child must be named "{Button_EndingN}" and
        // carry both a Button and an Image.
        this.GetBindingObject<Button>(key).interactable = enabled;
        this.GetBindingObject<Image>(key).sprite = enabled ? this.imageOn : this.imageOff;

    }

    private void Select(int number)
    {
        // Example: 8 gives "scenario_8_ending" and "bg_8_ending"; OpeningCtrl reads the dictionary
        // keys below by these exact names.
        string filename = string.Format("scenario_{0}_ending", number);
        string bgFilename = string.Format("bg_{0}_ending", number);

        ViewManager
            .Instance
            .LoadModalView("Opening", new Dictionary<string, object>()
            {
                { "filename", filename },
                { "target", this.gameObject },
                { "bgFilename", bgFilename },
                { "isOpening", false },
            });

        GameSystem.Instance.GetService<AudioService>().Play("se_button");

        ViewManager.Instance.UnloadModalView("EndingSelect");
    }

    private void OnEnding1Click()
    {
        Select(7);
    }

    private void OnEnding2Click()
    {
        Select(8);
    }

    private void OnEnding3Click()
    {
        Select(9);
    }
    
    private void OnMenuCloseClick()
    {
        ViewManager.Instance.UnloadModalView("EndingSelect");
        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }
}
