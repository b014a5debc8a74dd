// Stand-in for TextMeshPro (TMPro): text components and font assets. Nothing is rendered here.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
        public Material? material { get; set; }

        public Texture2D? atlasTexture { get; set; }
    }

    public static class TMP_Settings
    {
        public static TMP_FontAsset? defaultFontAsset { get; set; }
    }

    public class TMP_Text : MonoBehaviour
    {
        public TMP_FontAsset? font { get; set; }

        public Material? fontSharedMaterial { get; set; }

        public string text { get; set; } = "";

        /// <summary>
        /// Would rebuild the text's mesh; there is no renderer here, so there is no mesh to build.
        /// </summary>
        public void ForceMeshUpdate()
        {
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
