using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Pages a ScrollRect: each child of its content is a page as wide as this object.
/// </summary>
public class CenterOnChild : MonoBehaviour
{
    const float GLIDE_SECS = 0.3f;

    /// <summary>
    /// Called with the page index when a glide ends.
    /// </summary>
    public UnityAction<int> OnChangeFinish;

    private int index;

    /// <summary>
    /// Goes to the page at once and calls nothing.
    /// </summary>
    public void Jump(int index)
    {
        this.index = index;
        this.Content.localPosition = this.PagePosition(index);
    }

    public void Next()
    {
        this.StartCoroutine(this.Glide(this.index + 1));
    }

    public void Prev()
    {
        this.StartCoroutine(this.Glide(this.index - 1));
    }

    RectTransform Content
    {
        get { return this.GetComponent<ScrollRect>().content; }
    }

    Vector3 PagePosition(int index)
    {
        return new Vector3(-index * ((RectTransform)this.transform).rect.width, 0, 0);
    }

    /// <summary>
    /// The index is clamped to the pages there are.
    /// </summary>
    IEnumerator Glide(int index)
    {
        this.index = Mathf.Clamp(index, 0, this.Content.childCount - 1);
        var position = this.PagePosition(this.index);
        iTween.MoveTo(this.Content.gameObject, iTween.Hash("x", position.x, "y", position.y, "islocal", true, "time", GLIDE_SECS, "easeType", iTween.EaseType.linear));
        yield return new WaitForSeconds(GLIDE_SECS);

        this.OnChangeFinish.Invoke(this.index);
    }
}
