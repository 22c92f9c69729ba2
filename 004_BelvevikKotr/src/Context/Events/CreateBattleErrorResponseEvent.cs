/*
 * Reports a failed battle creation together with the defender's X and Y coordinates, which are
 * stored without public getters.
 */
namespace Belvevik.Kotr.Context.Events
{
	public class CreateBattleErrorResponseEvent : ResponseEvent
	{
		/// <summary>
		/// Shared error code constant, readable from other classes without an instance.
		/// </summary>
		public const string DEFENDER_MOVED = "DEF_MOVED";

		private float _defenderX;

		private float _defenderY;

		public float DefenderX
		{
			set
			{
				this._defenderX = value;
			}
		}

		public float DefenderY
		{
			set
			{
				this._defenderY = value;
			}
		}

		public CreateBattleErrorResponseEvent(bool hasErrors, float defenderX, float defenderY) : base("CREATE_BATTLE_ERROR_RESPONSE", hasErrors)
		{
			this.DefenderX = defenderX;
			this.DefenderY = defenderY;
		}
	}
}
