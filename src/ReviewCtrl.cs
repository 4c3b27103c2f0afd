/*
 * Handles the review prompt: Yes opens an external page; No and Close both play the button sound
 * and unload the Review modal.
 */
using UnityEngine;

public class ReviewCtrl : BaseCtrl
{
    void OnYesClick()
    {
        Application.OpenURL("https://review.example/landing");
    }

    void OnNoClick()
    {
        var gs = GameSystem.Instance;
        gs.GetService<AudioService>().Play("se_button");

        var vm = ViewManager.Instance;
        vm.UnloadModalView("Review");
    }

    void OnCloseClick()
    {
        OnNoClick();
    }
}
