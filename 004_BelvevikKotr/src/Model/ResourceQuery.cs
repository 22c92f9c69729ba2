/*
 * Checks a Resources snapshot against six required amounts once, at construction, so the flags do
 * not follow later changes.
 */
namespace Belvevik.Kotr.Model
{
	public class ResourceQuery
	{
		public ResourceQuery(Resources res, int requiredSilver, int requiredOre, int requiredFood, int requiredStone, int requiredTimber, int requiredWorkers)
		{
			this.HasSilver  = res.Silver  >= requiredSilver;
			this.HasOre     = res.Ore     >= requiredOre;
			this.HasFood    = res.Food    >= requiredFood;
			this.HasStone   = res.Stone   >= requiredStone;
			this.HasTimber  = res.Timber  >= requiredTimber;
			// Workers are checked against AvailableWorkers, not Population.
			this.HasWorkers = res.AvailableWorkers >= requiredWorkers;
		}
		
		public bool HasSilver  { get; protected set; }
		public bool HasOre     { get; protected set; }
		public bool HasFood    { get; protected set; }
		public bool HasStone   { get; protected set; }
		public bool HasTimber  { get; protected set; }
		public bool HasWorkers { get; protected set; }

		/// <summary>
		/// True only when all six flags are true; a requirement of 0 is met by any non-negative
		/// amount.
		/// </summary>
		public bool RequirementsMet
		{
			get
			{
				return HasSilver && HasOre && HasFood && HasStone && HasTimber && HasWorkers;
			}
		}
	}
}
