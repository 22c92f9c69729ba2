/*
 * When the draggable panel on this object finishes snapping to a child, copies that child's sprite
 * color into a shader color property of the target material.
 */
using UnityEngine;

[AddComponentMenu("Studio/NGUI/Draggable Panel/SetColor FromSprite")]
[RequireComponent(typeof(UIDraggablePanel))]
public class SetColorByDraggableUIIndex : MonoBehaviour
{
	UISprite _sprite;

    public string ColorName = "_Color";		// Name of value in shader to set,  test for the name in the shader material
	public Material  TargetMaterial;

	void Awake() 
	{
		GetComponent<UIDraggablePanel>().onSnapFinished += OnSnapFinished; 
	}
	
	public void OnSnapFinished(int index)
	{
		// Indexes past the last child are ignored, leaving the material unchanged.
		if(index < transform.childCount)
		{
			_sprite = transform.GetChild(index).GetComponent<UISprite>();
			if(_sprite == null)
			{
				Belvevik.Lumberjack.Logger.LogUi(Belvevik.Lumberjack.LogLevel.WARN, "SetMatColorBy - UPSprite component not found on: " + transform.GetChild(index).name);
				return;
			}		
		
			TargetMaterial.SetColor(ColorName, _sprite.color);
		}
	}
}
