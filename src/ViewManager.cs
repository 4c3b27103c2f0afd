using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the views. Each view is made once from Resources "Views/{name}" under this object and
/// kept: shown with SetActive(true) and then OnActive(data), hidden with SetActive(false).
/// </summary>
public class ViewManager : MonoBehaviour
{
    public static ViewManager Instance { get; private set; }

    private Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();
    private GameObject mainView;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Hides the current main view, which gets OnDeactive first, and shows the named one.
    /// </summary>
    public void LoadView(string name)
    {
        if (this.mainView != null)
        {
            this.mainView.SendMessage("OnDeactive", SendMessageOptions.DontRequireReceiver);
            this.mainView.SetActive(false);
        }

        this.mainView = this.ShowView(name, null);
    }

    /// <summary>
    /// Shows the named view on top of the others.
    /// </summary>
    public void LoadModalView(string name, object data = null)
    {
        this.ShowView(name, data);
    }

    public void UnloadModalView(string name)
    {
        this.views[name].SetActive(false);
    }

    private GameObject ShowView(string name, object data)
    {
        GameObject view;
        if (!this.views.TryGetValue(name, out view))
        {
            view = Instantiate(Resources.Load<GameObject>(string.Format("Views/{0}", name)));
            view.name = name;
            view.transform.SetParent(this.transform, false);
            this.views.Add(name, view);
        }

        view.SetActive(true);
        // The last child is drawn on top.
        view.transform.SetAsLastSibling();
        view.GetComponent<BaseCtrl>().OnActive(data);
        return view;
    }
}
