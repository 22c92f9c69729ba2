using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Shared.Utility
{
	/// <summary>
	/// Images packed into atlases: each atlas maps an image name to the part of the atlas it fills,
	/// and a group finds the atlas that holds a given image.
	/// </summary>
	public class BelvevikPackedTexture
	{
		/// <summary>
		/// Width and Height are the image's share of the atlas (0 to 1) and UVOffset is where it
		/// starts, so an image's UV is atlas UV = uv * size + offset.
		/// </summary>
		public class BelvevikPackedAtlasImage
		{
			public float Width;
			public float Height;
			public Vector2 UVOffset;
		}

		public class BelvevikPackedAtlas
		{
			public Dictionary<string, BelvevikPackedAtlasImage> ImageMap = new Dictionary<string, BelvevikPackedAtlasImage>();
		}

		public class BelvevikAtlasGroup
		{
			public List<BelvevikPackedAtlas> Atlases = new List<BelvevikPackedAtlas>();

			/// <summary>
			/// The first atlas holding the image, or null when none does.
			/// </summary>
			public BelvevikPackedAtlas GetAtlasWith(string imageName)
			{
				foreach (BelvevikPackedAtlas atlas in Atlases)
				{
					if (atlas.ImageMap.ContainsKey(imageName))
					{
						return atlas;
					}
				}
				return null;
			}
		}
	}
}
