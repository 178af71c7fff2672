// Stand-in for TextMesh Pro (TMPro): the UI text component. Not the real library.
namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
