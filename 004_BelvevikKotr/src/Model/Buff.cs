/*
 * Data holder for one buff: category, id, operation, value and optional cap can be read and
 * written, while type and the player-only flag can only be set.
 */
using Belvevik.Kotr.Model.Battles;

namespace Belvevik.Kotr.Model
{
	namespace Buffs
	{
		public class Buff
		{
			BuffTypes type;
			bool playerOnly;

			public Buff()
			{
			}

			public BuffCategories Category { get; set; }

			public BuffTypes Type
			{
				set
				{
					type = value;
				}
			}

			public long Id { get; set; }

            public BuffOps Op { get; set; }
			
			public bool PlayerOnly
			{
				set
				{
					playerOnly = value;
				}
			}

			public double Value { get; set; }
			public double? Cap { get; set; }

		}
	}
}
