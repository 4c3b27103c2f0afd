using UnityEngine;

/// <summary>
/// An item on the play screen. Its child "Arrow" points at it during the tutorial.
/// </summary>
public class Point : MonoBehaviour
{
    public void ShowArrow()
    {
        this.transform.Find("Arrow").gameObject.SetActive(true);
    }

    public void HideArrow()
    {
        this.transform.Find("Arrow").gameObject.SetActive(false);
    }
}
