/*
 * Describes a watch tower by level and radius; the two ratios can be set but are not readable
 * through public members.
 */
namespace Belvevik.Kotr.Api
{
	public class WatchTowerDesc
	{
		private float _ratio0;

		private float _ratio1;

		public WatchTowerDesc()
		{
		}

		public int Level
		{
			get;
			set;
		}

		public float Radius
		{
			get;
			set;
		}

		public float Ratio0
		{
			set
			{
				this._ratio0 = value;
			}
		}

		public float Ratio1
		{
			set
			{
				this._ratio1 = value;
			}
		}
	}
}
