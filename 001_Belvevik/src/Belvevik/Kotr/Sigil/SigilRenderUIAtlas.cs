using UnityEngine;

namespace Belvevik.Kotr.Sigil
{
    /// <summary>
    /// Lays a render texture out as a grid of equal slots named "0", "1", ... row by row from the
    /// top left; each slot is one image plus the padding between images.
    /// </summary>
    public class SigilRenderUIAtlas : MonoBehaviour
    {
        private Texture _texture;
        private int _imageSizeX;
        private int _imageSizeY;
        private int _countX;
        private int _countY;
        private int _padding;

        public void Init(Texture texture, int imageSizeX, int imageSizeY, int countX, int countY, int padding)
        {
            _texture = texture;
            _imageSizeX = imageSizeX;
            _imageSizeY = imageSizeY;
            _countX = countX;
            _countY = countY;
            _padding = padding;
        }

        /// <summary>
        /// The slot's rect in pixels, y counted from the top of the texture.
        /// </summary>
        public Rect GetPixelRectForSlot(string slotName)
        {
            int slot = int.Parse(slotName);
            int column = slot % _countX;
            int row = slot / _countX;
            return new Rect(column * (_imageSizeX + _padding), row * (_imageSizeY + _padding), _imageSizeX, _imageSizeY + _padding);
        }
    }
}
