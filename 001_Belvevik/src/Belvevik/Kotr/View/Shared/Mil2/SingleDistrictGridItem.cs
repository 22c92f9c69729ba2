using UnityEngine;
using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	/// <summary>
	/// One district's resource icon in a grid, drawn at a size and as active or greyed out, with an
	/// optional count under it.
	/// </summary>
	public class SingleDistrictGridItem : MonoBehaviour
	{
		public enum Variant
		{
			ACTIVE,
			INACTIVE
		}

		public enum Size
		{
			SMALL,
			MEDIUM,
			LARGE
		}

		public UISprite _icon;
		public UILabel _countLabel;

		public ResourceTypes ResourceType { get; private set; }

		public virtual void Init(ResourceTypes resourceType, Variant variant, Size size, int count, bool showCount)
		{
			ResourceType = resourceType;
			_icon.spriteName = string.Format("icon_{0}_{1}", resourceType.ToString().ToLower(), size.ToString().ToLower());
			_icon.color = variant == Variant.ACTIVE ? Color.white : Color.grey;
			_countLabel.gameObject.SetActive(showCount);
			_countLabel.text = count.ToString();
		}
	}
}
