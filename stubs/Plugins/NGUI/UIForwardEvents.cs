// Stand-in for NGUI's UIForwardEvents: passes the chosen event messages it receives on to the target object.
using UnityEngine;

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onHover;
	public bool onPress;
	public bool onClick;
	public bool onDoubleClick;
	public bool onSelect;
	public bool onDrag;
	public bool onDrop;
	public bool onInput;
	public bool onSubmit;
	public bool onScroll;

	void OnHover(bool isOver) { if (onHover) UICamera.Send(target, "OnHover", isOver); }
	void OnPress(bool pressed) { if (onPress) UICamera.Send(target, "OnPress", pressed); }
	void OnClick() { if (onClick) UICamera.Send(target, "OnClick", null); }
	void OnDoubleClick() { if (onDoubleClick) UICamera.Send(target, "OnDoubleClick", null); }
	void OnSelect(bool selected) { if (onSelect) UICamera.Send(target, "OnSelect", selected); }
	void OnDrag(Vector2 delta) { if (onDrag) UICamera.Send(target, "OnDrag", delta); }
	void OnDrop(GameObject go) { if (onDrop) UICamera.Send(target, "OnDrop", go); }
	void OnInput(string text) { if (onInput) UICamera.Send(target, "OnInput", text); }
	void OnSubmit() { if (onSubmit) UICamera.Send(target, "OnSubmit", null); }
	void OnScroll(float delta) { if (onScroll) UICamera.Send(target, "OnScroll", delta); }
}
