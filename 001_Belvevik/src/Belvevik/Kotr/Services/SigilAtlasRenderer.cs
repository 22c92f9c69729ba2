/*
 * Renders sigil configurations into slots of one shared 2048×2048 render texture that
 * SigilRenderUIAtlas exposes as an atlas. RenderConfigToSlot is the entry point: it lazily creates
 * the texture and binds the camera, writes each layer's sprite UVs, offsets and colours into the
 * layer materials, narrows the camera viewport to the slot's pixel rect and renders a single
 * frame. Screen size changes, scene loads and a once-per-second poll all lead to
 * RecreateRenderTexture, which rebuilds the GPU texture, clears it and raises SigilManager's
 * recreate event. The _tmp fields are scratch values that each ApplyLayerConfig call overwrites.
 */
using UnityEngine;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Sigil;
using Belvevik.Lumberjack;

namespace Belvevik.Kotr.Services
{
    public class SigilAtlasRenderer : MonoBehaviour
    {
        #region public properties

        /// <summary>
        /// Number of atlas slots: 16 columns × 16 rows gives 256, and the setter discards any
        /// value.
        /// </summary>
        public int MaxImageCount
        {
            get { return MAX_SPRITE_COUNT; }
            private set { }
        }

        #endregion

        private const int MAX_SPRITE_COUNT = _ImageRowCountX*_ImageRowCountY;

        [SerializeField] private SigilRenderUIAtlas _uiAtlasComponent;

        private RenderTexture _renderTexture;

        private Camera _cam;
        /// <summary>
        /// Camera viewport in pixels; it starts as one 125×125 image at the origin and is replaced
        /// for each slot by SetTargetRenderSlot.
        /// </summary>
        private Rect _RenderToRect = new Rect(0, 0, _ImageSizeX, _ImageSizeY);
        /// <summary>
        /// 16 slots of 125 pixels span 2000 pixels, which fits within 2048 per side.
        /// </summary>
        private const int _RenderTargetSizeX = 2048;
        private const int _RenderTargetSizeY = 2048;

        private const int _RenderTargetDepth = 16;

        //These should be the same as defined in SigilRenderUIAtlas.cs
        private const int _ImagePaddingInAtlas = 1;
        private const int _ImageSizeX = 125;
        private const int _ImageSizeY = 125;
        private const int _ImageRowCountX = 16;
        private const int _ImageRowCountY = 16;

        #region Materials

        public Material MatShadow;
        public Material MatShape;
        public Material MatPattern1;
        public Material MatPattern2;
        public Material MatIcon1;
        public Material MatIcon2;
        public Material MatIcon3;
        public Material MatMat; //materials

        public Material MatiOSAlphaChan;

        #endregion

        public UIAtlas SigilIconsAtlas;

        #region active go

        public GameObject GoPattern1;
        public GameObject GoPattern2;
        public GameObject GoIcon1;
        public GameObject GoIcon2;
        public GameObject GoIcon3;

        #endregion

        /// <summary>
        /// The same shader property names are written on every layer material; ApplyLayerConfig
        /// sets each one on the material it is given.
        /// </summary>
        private const string UVTargetRectMaterialProperty = "_Icon1MinMaxUVs";
        private const string OffsetMaterialProperty = "_Icon1ScaleOffset";
        private const string ColorProperty = "_Icon1Color";
        private const string UVSrcRectProperty = "_Icon2MinMaxUVs";
        private const string MaskUVSrcRectProperty = "_BGSrc2MinMaxUVs";

        /// <summary>
        /// Sprite name of the current shape layer, set by DefineShadowMaskFromShape and read by
        /// every ApplyLayerConfig call for the mask UVs.
        /// </summary>
        private string MaskSpriteName;

        /// <summary>
        /// A layer whose sprite name equals this has its layer GameObject deactivated.
        /// </summary>
        private const string DisablingSpriteName = "none";

        private Rect _tmpRect;
        private Vector4 _tmpVec4 = new Vector4();
        private UIAtlas.Sprite _tmpSprite;

        /// <summary>
        /// Lazily builds the render texture on first use and wires up the camera, the atlas
        /// component, the debug overlay and the event subscriptions. Later calls only re-create a
        /// texture that has lost its GPU contents.
        /// </summary>
        private void CreateRenderTargetIfRequired()
        {
            if (_renderTexture == null)
            {
                // ARGB1555 keeps one alpha bit and five bits per colour channel; when it is
                // unsupported, the default format is used.
                if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB1555))
                {
                    _renderTexture = new RenderTexture(_RenderTargetSizeX, _RenderTargetSizeY, _RenderTargetDepth,
                        RenderTextureFormat.ARGB1555);
                }
                else
                {
                    _renderTexture = new RenderTexture(_RenderTargetSizeX, _RenderTargetSizeY, _RenderTargetDepth);
                }

                _renderTexture.filterMode = FilterMode.Bilinear;
                _renderTexture.Create();
                _renderTexture.name = "Sigil Render Texture";

                // Keeps the texture object alive across scene loads, since OnSceneChange
                // re-creates the contents of this same object rather than making a new one.
                DontDestroyOnLoad(_renderTexture);

                _cam = GetComponent<Camera>();
                _cam.targetTexture = _renderTexture;
                _cam.pixelRect = _RenderToRect;

                // Hands the same texture and slot layout to the UI atlas so the atlas's slot rects
                // line up with what this camera renders.
                _uiAtlasComponent.Init(_renderTexture, _ImageSizeX, _ImageSizeY, 16, 16, _ImagePaddingInAtlas);


                //for debugging the atlas
                DisplayTextureOverlay overlay = GetComponent<DisplayTextureOverlay>();
                overlay.Image = _renderTexture;
                

                ClearRenderTarget();

                // Removing each handler before adding it leaves at most one registration, so a
                // repeated subscription can't run RecreateRenderTexture twice.
                Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate -= OnScreenResolutionChange;
                Belvevik.Kotr.Events.Screen.OnScreenSizeChangeDelegate += OnScreenResolutionChange;

                App.OnSceneLoadedDelegate -= OnSceneChange;
                App.OnSceneLoadedDelegate += OnSceneChange;
                // Polls the texture status every second, starting immediately, to catch lost GPU
                // contents that raise no event.
                InvokeRepeating("CheckRenderTextureStatus",0, 1);

            }
            else if (!_renderTexture.IsCreated())
            {
                //this should never occur but if it does then re-create the texture
                RecreateRenderTexture();
            }
        }

        /// <summary>
        /// Renders one frame over the full viewport with the first child hidden, so the whole
        /// texture receives the camera's output without the sigil layers. The camera is left
        /// disabled, because renders happen only through explicit Render calls.
        /// </summary>
        private void ClearRenderTarget()
        {
            // need to temporaroly disable these
            transform.GetChild(0).gameObject.SetActive(false);

            // This is the full normalized rect; SetTargetRenderSlot later overrides the viewport
            // with a slot's pixel rect before each sigil render.
            _cam.rect = Rect.MinMaxRect(0f, 0f, 1f, 1f);
            _cam.enabled = true;
            _cam.Render();
            _cam.enabled = false;

            _renderTexture.filterMode = FilterMode.Bilinear;

            transform.GetChild(0).gameObject.SetActive(true);
        }

        private void OnScreenResolutionChange(ScreenInfo oldScreenInfo, ScreenInfo newScreenInfo)
        {
            RecreateRenderTexture();
        }
        
        private void OnSceneChange(string sceneName)
        {
            RecreateRenderTexture();
        }

        private void CheckRenderTextureStatus()
        {
            if (!_renderTexture.IsCreated())
            {
                // this is a hack to get sigils working again. 
                // problem - sigils are missing after players lose and regain context in their access to GPU and GPU must erase all textures in memory.
                // however, it does not fire an OnLost event that would allow us to re-construct
                Logger.LogUi(LogLevel.DEBUG, "SigilAtlasRenderer::CheckRenderTextureStatus() Lost RenderTexture");
                RecreateRenderTexture();
            }
        }

        /// <summary>
        /// Re-creates the GPU side of the existing RenderTexture object, clears it and then
        /// notifies SigilManager listeners, so any handler that redraws draws onto a cleared
        /// texture.
        /// </summary>
        private void RecreateRenderTexture()
        {
            _renderTexture.Create();
            ClearRenderTarget();
            _renderTexture.filterMode = FilterMode.Bilinear;
            Belvevik.Kotr.Events.SigilManager.TriggerOnRenderTextureRecreate();
            Logger.LogUi(LogLevel.DEBUG, "SigilAtlasRenderer::RecreateRenderTexture() Recreated RenderTexture");
        }

        public SigilRenderUIAtlas GetUIAtlasComponent()
        {
            return _uiAtlasComponent;
        }

        /// <summary>
        /// Order matters here. The texture and _cam must exist before the viewport is set, and the
        /// materials must hold this config before the frame renders. The atlas component looks the
        /// slot up by the slot number's string form.
        /// </summary>
        public void RenderConfigToSlot(SigilConfig config, int slot)
        {
            CreateRenderTargetIfRequired();
            ApplyConfig(config);
            SetTargetRenderSlot(slot);
            RenderOneFrame();
        }

        private void SetTargetRenderSlot(int i)
        {
            _RenderToRect = _uiAtlasComponent.GetPixelRectForSlot(i.ToString());

            // Converts the atlas slot rect, measured from the top, into camera pixel space
            // measured from the bottom, and widens it by the padding. For example, a slot at y 0
            // with height 125 becomes y 2048 − 0 − 125 = 1923, with width 126.
            _RenderToRect = new Rect(_RenderToRect.x, _RenderTargetSizeY - _RenderToRect.y - _RenderToRect.height, _RenderToRect.width+_ImagePaddingInAtlas, _RenderToRect.height);

            _cam.pixelRect = _RenderToRect;
        }

        /// <summary>
        /// The object and camera are active only around the explicit Render call and are switched
        /// off again afterwards.
        /// </summary>
        private void RenderOneFrame()
        {
            gameObject.SetActive(true);
            _cam.enabled = true;
            _cam.Render();
            _cam.enabled = false;
            gameObject.SetActive(false);

            _renderTexture.filterMode = FilterMode.Bilinear;
        }

        /// <summary>
        /// The mask name must be set first, because each ApplyLayerConfig call reads it. The shape
        /// config drives both the shadow and shape materials, the shadow without colour; the
        /// material layer is optional and is also applied without colour.
        /// </summary>
        private void ApplyConfig(SigilConfig config)
        {
            DefineShadowMaskFromShape(config.Shape);

            ApplyLayerConfig(config.Shape, MatShadow, false, null);
            ApplyLayerConfig(config.Shape, MatShape, true, null);
            ApplyLayerConfig(config.Pattern1, MatPattern1, true, GoPattern1);
            ApplyLayerConfig(config.Pattern2, MatPattern2, true, GoPattern2);
            ApplyLayerConfig(config.Icon1, MatIcon1, true, GoIcon1);
            ApplyLayerConfig(config.Icon2, MatIcon2, true, GoIcon2);
            ApplyLayerConfig(config.Icon3, MatIcon3, true, GoIcon3);

            if (config.Material != null)
            {
                ApplyLayerConfig(config.Material, MatMat, false, null);
            }
        }

        private void DefineShadowMaskFromShape(SigilLayerConfig shapeCfg)
        {
            MaskSpriteName = shapeCfg.SpriteName;
        }

        /// <summary>
        /// Writes one layer's offset, target rect, optional colour, source sprite UVs and
        /// shape-mask UVs into its material, and shows or hides the layer object.
        /// </summary>
        private void ApplyLayerConfig(SigilLayerConfig cfg, Material targetMat, bool applyColor, GameObject layerObject)
        {
            if (layerObject != null)
            {
                layerObject.SetActive(cfg.SpriteName != DisablingSpriteName);
            }

            // Scale is fixed at 1,1 with the offset in z and w; SigilUI2Config.GetLayerConfig
            // reads the offset back from z and w.
            _tmpVec4.Set(1, 1, cfg.Offset.x, cfg.Offset.y);
            targetMat.SetVector(OffsetMaterialProperty, _tmpVec4);

            targetMat.SetVector(UVTargetRectMaterialProperty, cfg.TargetUVRect);

            if (applyColor)
            {
                targetMat.SetVector(ColorProperty, cfg.Color);
            }

            //src rect
            _tmpSprite = SigilIconsAtlas.GetSprite(cfg.SpriteName);
            _tmpRect = NGUIMath.ConvertToTexCoords(_tmpSprite.outer, SigilIconsAtlas.texture.width,
                SigilIconsAtlas.texture.height);
            // Packs the rect as min/max corners: a rect at x 0.25, y 0.5 with size 0.125 becomes
            // (0.25, 0.5, 0.375, 0.625).
            _tmpVec4.Set(_tmpRect.xMin, _tmpRect.yMin, _tmpRect.xMin + _tmpRect.width, _tmpRect.yMin + _tmpRect.height);
            targetMat.SetVector(UVSrcRectProperty, _tmpVec4);

            //mask src rect
            _tmpSprite = SigilIconsAtlas.GetSprite(MaskSpriteName);
            // Every layer gets the same mask UVs, taken from the shape sprite named in
            // MaskSpriteName.
            _tmpRect = NGUIMath.ConvertToTexCoords(_tmpSprite.outer, SigilIconsAtlas.texture.width,
                SigilIconsAtlas.texture.height);
            _tmpVec4.Set(_tmpRect.xMin, _tmpRect.yMin, _tmpRect.xMin + _tmpRect.width, _tmpRect.yMin + _tmpRect.height);
            targetMat.SetVector(MaskUVSrcRectProperty, _tmpVec4);
        } 
    }
}
