/*
 * Holds inspector-assigned labels and sprites for a building upgrade bar.
 */
using UnityEngine;

public class BuildingUpgradeBar : MonoBehaviour 
{
	public UILabel _titleLabel;
	public UILabel _timeLabel;
	public UISprite _icon;
	public UISprite _background;
	public UISprite _progressImage;
}
