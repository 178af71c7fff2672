// Stand-in for the Unity UI package (UnityEngine.UI): canvases, texts and images. Not the real library.
namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        float a = 1;
        public float alpha { get => a; set => a = Mathf.Clamp01(value); }
        public bool interactable = true, blocksRaycasts = true;
    }

    // Unity turns an object's Transform into this when a RectTransform is added.
    public class RectTransform : Transform { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }
}
