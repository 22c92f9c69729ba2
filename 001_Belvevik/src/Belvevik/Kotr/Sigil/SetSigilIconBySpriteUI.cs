using UnityEngine;

namespace Belvevik.Kotr.Sigil
{
    /// <summary>
    /// Sits on a sigil layer's draggable picker: when the picker snaps to a cell, the layer's preview
    /// material shows that cell's sprite (its rectangle in the atlas, the same property
    /// SigilAtlasRenderer fills from the sprite name).
    /// </summary>
    [RequireComponent(typeof(UIDraggablePanel))]
    public class SetSigilIconBySpriteUI : MonoBehaviour
    {
        private const string UVSrcRectProperty = "_Icon2MinMaxUVs";

        public Material TargetMaterial;

        void Awake()
        {
            GetComponent<UIDraggablePanel>().onSnapFinished += OnSnapFinished;
        }

        /// <summary>
        /// An index past the last cell leaves the material unchanged.
        /// </summary>
        public void OnSnapFinished(int index)
        {
            if (index < transform.childCount)
            {
                Rect uv = transform.GetChild(index).GetComponent<UISprite>().outerUV;
                TargetMaterial.SetVector(UVSrcRectProperty, new Vector4(uv.xMin, uv.yMin, uv.xMax, uv.yMax));
            }
        }
    }
}
