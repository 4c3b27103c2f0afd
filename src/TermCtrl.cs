/*
 * Closes the Term modal and plays the button sound.
 */
using UnityEngine;

public class TermCtrl : BaseCtrl
{
    void OnTermCloseClick()
    {
        var vs = ViewManager.Instance;
        vs.UnloadModalView("Term");

        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }
}
