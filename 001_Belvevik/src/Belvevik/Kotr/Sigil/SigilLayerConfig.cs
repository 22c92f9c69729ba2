using UnityEngine;

namespace Belvevik.Kotr.Sigil
{
    /// <summary>
    /// One layer of a sigil (shape, pattern, icon or material): the atlas sprite it shows, its
    /// colour, its offset and the UV rect it is drawn into.
    /// </summary>
    public class SigilLayerConfig
    {
        public string SpriteName = "none";
        public Color Color = Color.white;
        public Vector2 Offset = Vector2.zero;
        public Vector4 TargetUVRect = new Vector4(0, 0, 1, 1);
    }
}
