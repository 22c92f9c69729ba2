/*
 * Moves sigil settings between the sigil editor UI and SigilConfig values. GetConfig reads each
 * layer from its material's shader vectors and from the sprite selected in its drag panel, then
 * serialises the result into ConfigAsString. SetUIByConfig goes the other way: it scrolls each
 * panel to the config's sprite and colour and writes the material vectors. SetConfigToScreen picks
 * the player's custom config or a generated default to feed into it. The materials are the shared
 * state, since the UI edits them and GetConfig reads them back.
 */
using UnityEngine;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.Sigil
{
    public class SigilUI2Config : MonoBehaviour
    {
        #region materials

        public Material Shape;
        public Material Pattern1;
        public Material Pattern2;
        public Material Icon1;
        public Material Icon2;
        public Material Icon3;

        public Material Mat;

        #endregion

        #region drag panels

        public UIDraggablePanel DragPanelShape;
        public UIDraggablePanel DragPanelPattern1;
        public UIDraggablePanel DragPanelPattern2;
        public UIDraggablePanel DragPanelIcon1;
        public UIDraggablePanel DragPanelIcon2;
        public UIDraggablePanel DragPanelIcon3;
        public UIDraggablePanel DragPanelMat;

        public GameObject StackElementPattern1;
        public GameObject StackElementPattern2;
        public GameObject StackElementIcon1;
        public GameObject StackElementIcon2;
        public GameObject StackElementIcon3;

        public UIDraggablePanel DragPanelShapeColor;
        public UIDraggablePanel DragPanelPattern1Color;
        public UIDraggablePanel DragPanelPattern2Color;
        public UIDraggablePanel DragPanelIcon1Color;
        public UIDraggablePanel DragPanelIcon2Color;
        public UIDraggablePanel DragPanelIcon3Color;
        #endregion

        /// <summary>
        /// These names and the (1, 1, x, y) offset layout match what SigilAtlasRenderer writes on
        /// its layer materials.
        /// </summary>
        private const string UVTargetRectMaterialProperty = "_Icon1MinMaxUVs";
        private const string OffsetMaterialProperty = "_Icon1ScaleOffset";
        private const string ColorProperty = "_Icon1Color";

        private Vector4 _tmpVec4;

        /// <summary>
        /// Layers are read in the same order that SetUIByConfig writes them. The string form is
        /// computed last, after the material default has been substituted, so ConfigAsString
        /// includes that default.
        /// </summary>
        public SigilConfig GetConfig()
        {
            var sigilConfig = new SigilConfig();

            sigilConfig.Shape = GetLayerConfig(Shape, DragPanelShape);
            sigilConfig.Pattern1 = GetLayerConfig(Pattern1, DragPanelPattern1);
            sigilConfig.Pattern2 = GetLayerConfig(Pattern2, DragPanelPattern2);
            sigilConfig.Icon1 = GetLayerConfig(Icon1, DragPanelIcon1);
            sigilConfig.Icon2 = GetLayerConfig(Icon2, DragPanelIcon2);
            sigilConfig.Icon3 = GetLayerConfig(Icon3, DragPanelIcon3);
            sigilConfig.Material = GetLayerConfig(Mat, DragPanelMat);
            //this is the default one used when the material is not applied
            if (sigilConfig.Material.SpriteName == "none")
            {
                sigilConfig.Material.SpriteName = "o_002";
            }
            sigilConfig.ConfigAsString = SigilConfigConverter.SigilConfig2String(sigilConfig);

            return sigilConfig;
        }
        
        /// <summary>
        /// Takes the offset from z and w of the scale-offset vector and the target rect and colour
        /// from the material. The sprite name comes from the grid entry at the panel's current
        /// index.
        /// </summary>
        private SigilLayerConfig GetLayerConfig(Material mat, UIDraggablePanel panel)
        {
            SigilLayerConfig layerConfig = new SigilLayerConfig();

            var offset = mat.GetVector(OffsetMaterialProperty);
            layerConfig.Offset = new Vector2(offset.z, offset.w);
            layerConfig.TargetUVRect = mat.GetVector(UVTargetRectMaterialProperty);
            layerConfig.SpriteName = panel.gameObject.GetComponent<UIAtlasSpritesGrid>().GetAtlasSpriteNameByIndex(panel.GetCurrentIndex());
            layerConfig.Color = mat.GetColor(ColorProperty);
            return layerConfig;
        }

        /// <summary>
        /// Shape and Material have no stack element, and Material has no colour panel, so those
        /// calls pass null.
        /// </summary>
        public void SetUIByConfig(SigilConfig config)
        {
            SetLayerByConfig(config.Shape, Shape, DragPanelShape, null, DragPanelShapeColor);
            SetLayerByConfig(config.Pattern1, Pattern1, DragPanelPattern1, StackElementPattern1, DragPanelPattern1Color);
            SetLayerByConfig(config.Pattern2, Pattern2, DragPanelPattern2, StackElementPattern2, DragPanelPattern2Color);
            SetLayerByConfig(config.Icon1, Icon1, DragPanelIcon1, StackElementIcon1, DragPanelIcon1Color);
            SetLayerByConfig(config.Icon2, Icon2, DragPanelIcon2, StackElementIcon2, DragPanelIcon2Color);
            SetLayerByConfig(config.Icon3, Icon3, DragPanelIcon3, StackElementIcon3, DragPanelIcon3Color);
            SetLayerByConfig(config.Material, Mat, DragPanelMat, null, null);
        }

        /// <summary>
        /// The sprite index found by name drives the panel position, the icon script, the optional
        /// disable script and the stack element. The same variable is then reused for the colour
        /// index.
        /// </summary>
        public void SetLayerByConfig(SigilLayerConfig cfg, Material mat, UIDraggablePanel panel, GameObject displayStackElement, UIDraggablePanel colorPanel)
        {
            UIAtlasSpritesGrid atlasSpritesGrid = panel.gameObject.GetComponent<UIAtlasSpritesGrid>();
            atlasSpritesGrid.PopulateGrid();
            var index = atlasSpritesGrid.GetAtlasSpriteIndexByName(cfg.SpriteName);
            panel.SetCurrentIndex(index);
            SetSigilIconBySpriteUI setSigilBackgroundSpriteScript = panel.gameObject.GetComponent<SetSigilIconBySpriteUI>();
            setSigilBackgroundSpriteScript.OnSnapFinished(index);

            DisableEnableForDragIndex disableScript = panel.gameObject.GetComponent<DisableEnableForDragIndex>();
            if (disableScript != null)
            {
                disableScript.OnSnapFinished(index);
            }

            if (displayStackElement != null)
            {
                // Index 0, the first grid entry, hides the stack element; any later index shows
                // it.
                displayStackElement.SetActive(index > 0);
            }

            if (colorPanel != null)
            {
                UIColorGrid colorGrid = colorPanel.GetComponent<UIColorGrid>();
                colorGrid.PopulateGrid();
                index = colorGrid.FindIndexByColor(cfg.Color);
                colorPanel.SetCurrentIndex(index);
            }

            // Mirrors GetLayerConfig: scale is written as 1,1 and the offset goes into z and w.
            _tmpVec4.Set(1, 1, cfg.Offset.x, cfg.Offset.y);
            mat.SetVector(OffsetMaterialProperty, _tmpVec4);

            mat.SetVector(UVTargetRectMaterialProperty, cfg.TargetUVRect);

            mat.SetColor(ColorProperty, cfg.Color);

        }

        /// <summary>
        /// Without a custom config, a default is generated from the kingdom's user id and parsed
        /// from its string form.
        /// </summary>
        public void SetConfigToScreen()
        {
            if (ClientSingleton.Instance.SigilManager.HasPlayerCustomSigilConfig())
            {
                SetUIByConfig(ClientSingleton.Instance.SigilManager.GetPlayerSigilConfig());
            }
            else
            {
                SetUIByConfig(
                    SigilConfigConverter.StringToSigilConfig(
                        SigilConfig.GenerateDefaultSigil(KotrContext.Instance.Model.Kingdom.UserId)));
            }
        }

    }
}
