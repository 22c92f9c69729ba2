using Belvevik.Kotr.Model;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	/// <summary>
	/// A district icon marking a district hit by an attack; it shows no count.
	/// </summary>
	public class SingleAttackedDistrictGridItem : SingleDistrictGridItem
	{
		public static float SizeTypeToPixelSize(Size size)
		{
			switch (size)
			{
				case Size.SMALL:
					return 24f;
				case Size.MEDIUM:
					return 32f;
				default:
					return 40f;
			}
		}

		public void Init(ResourceTypes resourceType, Variant variant, Size size)
		{
			Init(resourceType, variant, size, 0, false);
			_icon.width = (int)SizeTypeToPixelSize(size);
			_icon.height = (int)SizeTypeToPixelSize(size);
		}
	}
}
