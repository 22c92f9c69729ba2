/*
 * Holds six resource amounts, workers included, whose setters are closed to outside code, so the
 * values stay as the constructor set them unless a subclass changes them.
 */
namespace Belvevik.Kotr.Model
{
	public class ResourceBundle
	{
		public ResourceBundle(int silver, int food, int stone, int timber, int ore, int workers)
		{
			this.Silver  = silver;
			this.Food    = food;
			this.Stone   = stone;
			this.Timber  = timber;
			this.Ore     = ore;
			this.Workers = workers;
		}

		public int Silver  { get; protected set; }
		public int Food    { get; protected set; }
		public int Stone   { get; protected set; }
		public int Timber  { get; protected set; }
		public int Ore     { get; protected set; }
		public int Workers { get; protected set; }
	}
}
