/*
 * Base for UI view controllers that links a prefab hierarchy to code by naming rules. Awake walks
 * every child transform, inactive ones included, and records each object whose name is wrapped in
 * braces under the name without them. It then hooks every child Button whose brace-stripped name
 * starts with "Button_", so that a click sends an "On<rest>Click" message to this GameObject.
 * Subclasses read the recorded objects through the lookup methods and override OnActive to receive
 * data each time the view opens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BaseCtrl : MonoBehaviour
{
    /// <summary>
    /// Bound children by brace-stripped name, filled once in Awake.
    /// </summary>
    private Dictionary<string, GameObject> bindingMap = new Dictionary<string, GameObject>();
    /// <summary>
    /// Keyed by the part after "Button_", so "{Button_Left}" is stored here as "Left" but in
    /// bindingMap as "Button_Left".
    /// </summary>
    private Dictionary<string, Button> buttonMap = new Dictionary<string, Button>();

    void Awake()
    {
        // 名前の先頭が「{」で終わりが「}」でウィジットを探す
        var transforms = this.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < transforms.Length; i++)
        {
            var name = transforms[i].name;
            if (name.StartsWith("{") && name.EndsWith ("}"))
            {
                // Drops the first and last character, so "{Title}" becomes "Title"; a name of just
                // "{}" gives an empty key.
                var trimName = name.Substring(1, name.Length - 2);
                var targetObject = transforms[i].gameObject;
                // Dictionary.Add throws ArgumentException on a duplicate name, which stops the
                // rest of Awake.
                this.bindingMap.Add(trimName, targetObject);
            }
        }

        // CallBack として名"Button_<func name>"に対するコールバック
        var buttons = GetComponentsInChildren<Button>(true);
        for (int i = 0; i < buttons.Length; i++)
        {
            var button = buttons[i];
            // A button needs no braces to get a callback; braces are stripped only for the prefix
            // test.
            var name = button.name.Replace("{", string.Empty).Replace("}", string.Empty);
            if (name.StartsWith("Button_") == false)
            {
                continue;
            }

            // Replace removes every "Button_" in the name, not only the prefix.
            var funcName = name.Replace("Button_", string.Empty);
            // Example: "Button_Left" gives funcName "Left" and callback "OnLeftClick".
            var callbackName = string.Format("On{0}Click", funcName);

            button.onClick.AddListener(() =>
            {
                // SendMessage reaches a method with that name on any component of this GameObject,
                // private ones included; that is how the subclasses' private On…Click handlers get
                // called.
                this.SendMessage(callbackName);
            });

            this.buttonMap.Add(funcName, button);
        }
    }

    /// <summary>
    /// ビューが表示される
    /// </summary>
    /// <param name="data"></param>
    public virtual void OnActive(object data)
    {   
    }

    protected GameObject GetBindingObject(string key)
    {
        if (this.bindingMap.ContainsKey(key))
        {
            return this.bindingMap[key];
        }

        return null;
    }

    /// <summary>
    /// Returns GetComponent&lt;T&gt; of the bound object, or null when the key is absent; T can be
    /// any component, Transform included.
    /// </summary>
    protected T GetBindingObject<T>(string key) where T : class
    {
        if (this.bindingMap.ContainsKey(key))
        {
            return this.bindingMap[key].GetComponent<T>();
        }

        return null;
    }

    protected Button GetButtonObject(string key)
    {
        if (this.buttonMap.ContainsKey(key))
        {
            return this.buttonMap[key];
        }

        return null;
    }
}
