/*
 * Ending choice view: each of the three buttons plays the click sound and passes level 7, 8 or 9
 * to GameData.Ending. That call records PP_LEVEL_<n>, saves and raises OnSelectEnding, and then
 * the "Ending" modal closes.
 */
using UnityEngine;

public class EndingCtrl : BaseCtrl
{
    private void OnEnding1Click()
    {
        Debug.Log("ending1");
        GameSystem.Instance.GetService<AudioService>().Play("se_button");

        GameData.Instance.Ending(7);

        ViewManager.Instance.UnloadModalView("Ending");
    }

    private void OnEnding2Click()
    {
        Debug.Log("ending2");
        GameSystem.Instance.GetService<AudioService>().Play("se_button");

        GameData.Instance.Ending(8);

        ViewManager.Instance.UnloadModalView("Ending");
    }

    private void OnEnding3Click()
    {
        Debug.Log("ending3");
        GameSystem.Instance.GetService<AudioService>().Play("se_button");

        GameData.Instance.Ending(9);

        ViewManager.Instance.UnloadModalView("Ending");
    }
}
