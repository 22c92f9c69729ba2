using UnityEngine;

namespace Belvevik.Kotr.Sigil
{
    /// <summary>
    /// Debugging aid: holds the texture to show over the screen.
    /// </summary>
    public class DisplayTextureOverlay : MonoBehaviour
    {
        public Texture Image;
    }
}
