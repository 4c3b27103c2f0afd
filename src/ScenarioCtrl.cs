/*
 * Shows the current level's scenario in a modal. On activation it loads a localized text resource,
 * parses its title and content into the bound Text fields and scrolls to the top; the close button
 * unloads the modal.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScenarioCtrl : BaseCtrl
{
    public override void OnActive(object data)
    {
        base.OnActive(data);

        LoadScenario(GameData.Instance.Level);
    }

    void LoadScenario(int number)
    {
        const string ScenarioFileName = "scenario_{0}";

        string filename = string.Format(ScenarioFileName, number);
        // Level 3 gives "<Localization.ResourcePath>/scenario_3".
        string path = string.Format("{0}/{1}", Localization.ResourcePath, filename);
        TextAsset resource = Resources.Load<TextAsset>(path);
        ScenarioParser parser = new ScenarioParser(resource.text);
        this.GetBindingObject<Text>("Title").text = parser.Title;
        this.GetBindingObject<Text>("Content").text = parser.Content;
        // Vector2.one puts the scroll at its top, so reading starts at the first line.
        this.GetBindingObject<ScrollRect>("ContentScroll").normalizedPosition = Vector2.one;
        // The asset is unloaded once its text has been copied into the UI.
        Resources.UnloadAsset(resource);
    }

    #region Button Event

    void OnMenuCloseClick()
    {
        var vm = ViewManager.Instance;
        vm.UnloadModalView("Scenario");

        GameSystem.Instance.GetService<AudioService>().Play("se_button");
    }

    #endregion
}
