using UnityEngine;

/// <summary>
/// The object of scene 0. It holds the services and the ViewManager, under which the views live,
/// and saves the game when the application pauses or quits.
/// </summary>
public class GameSystem : MonoBehaviour
{
    public static GameSystem Instance { get; private set; }

    void Awake()
    {
        Instance = this;

        this.gameObject.AddComponent<AudioService>();
        this.gameObject.AddComponent<ViewManager>();
    }

    void Start()
    {
        ViewManager.Instance.LoadView("Title");
    }

    public T GetService<T>() where T : Component
    {
        return this.GetComponent<T>();
    }

    public void PlayBgm(string name)
    {
        this.GetService<AudioService>().PlayBgm(name);
    }

    /// <summary>
    /// For example, level 3 plays "bgm_3".
    /// </summary>
    public void PlayStageBgm(int level)
    {
        this.PlayBgm(string.Format("bgm_{0}", level));
    }

    public void StopBgm()
    {
        this.GetService<AudioService>().StopBgm();
    }

    /// <summary>
    /// Saves when the application goes to the background; on return the views get
    /// OnApplicationResume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            GameData.Instance.SaveData();
        }
        else
        {
            this.BroadcastMessage("OnApplicationResume", SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnApplicationQuit()
    {
        GameData.Instance.SaveData();
    }
}
