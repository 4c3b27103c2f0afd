// Stand-in for Unity's UI, events and scene loading (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.SceneManagement, UnityEngine.Networking): only the members the scripts call; not
// Unity's code.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    public class Text : MonoBehaviour
    {
        public string text = string.Empty;

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;

        public void SetNativeSize()
        {
            ((RectTransform)transform).sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public Vector2 normalizedPosition;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Destroys every object, then makes the scene that the host named for that index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            foreach (var root in Player.objects.ToArray())
            {
                Object.Destroy(root);
            }
            Player.Scenes[sceneBuildIndex]();
        }
    }
}

namespace UnityEngine.Networking
{
    // The scripts import this namespace and use nothing from it.
    internal class Unused
    {
    }
}
