using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The creature on the play screen. It wanders at random, walks to a target and can be locked
/// still during the level-up sequence.
/// </summary>
public class Character : MonoBehaviour
{
    /// <summary>
    /// The wandering area matches the item area of PointData: ±250 by ±300.
    /// </summary>
    const float AREA_WIDTH = 250;
    const float AREA_HEIGHT = 300;
    const float WALK_SECS = 1;
    const float EAT_SECS = 0.5f;

    bool lockAnimation;
    bool walking;

    /// <summary>
    /// Shows the graphic of the current level, for example Characters/c3_0 at level 3.
    /// </summary>
    public void ReloadGraphic(bool nativeSize)
    {
        var rawImage = this.GetComponent<RawImage>();
        rawImage.texture = Resources.Load<Texture2D>(string.Format("Characters/c{0:D}_0", GameData.Instance.Level));
        if (nativeSize)
        {
            rawImage.SetNativeSize();
        }
    }

    /// <summary>
    /// Wanders to a random place over secs, unless locked or walking to a target.
    /// </summary>
    public void MoveRandomPlace(float secs)
    {
        if (this.lockAnimation || this.walking)
        {
            return;
        }

        this.Move(new Vector3(Random.Range(-1.0f, 1.0f) * AREA_WIDTH, Random.Range(-1.0f, 1.0f) * AREA_HEIGHT, 0), secs);
    }

    /// <summary>
    /// Walks to position, calls onReach on arrival and onFinish after the eating beat. Only a
    /// forced move runs while the animation is locked.
    /// </summary>
    public void MoveTo(Vector3 position, UnityAction onReach, UnityAction onFinish, bool force = false)
    {
        if (this.lockAnimation && !force)
        {
            return;
        }

        this.StartCoroutine(this.Walk(position, onReach, onFinish));
    }

    IEnumerator Walk(Vector3 position, UnityAction onReach, UnityAction onFinish)
    {
        this.walking = true;
        this.Move(position, WALK_SECS);
        yield return new WaitForSeconds(WALK_SECS);

        onReach.Invoke();
        yield return new WaitForSeconds(EAT_SECS);

        this.walking = false;
        onFinish.Invoke();
    }

    void Move(Vector3 position, float secs)
    {
        iTween.MoveTo(this.gameObject, iTween.Hash("x", position.x, "y", position.y, "islocal", true, "time", secs, "easeType", iTween.EaseType.linear));
    }

    public void SetLockAnimation(bool lockAnimation)
    {
        this.lockAnimation = lockAnimation;
    }

    public void SetVisible(bool visible)
    {
        this.GetComponent<RawImage>().enabled = visible;
    }
}
