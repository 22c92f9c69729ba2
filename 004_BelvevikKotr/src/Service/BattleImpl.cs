/*
 * Read-only IBattle view over one battle model. Most getters return the model's fields unchanged;
 * travel state and the AP ratio are derived from them.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Service
{
    public class BattleImpl : IBattle
    {
        private readonly Model.Battle _battle;
        private readonly MapPoint _location;

        public BattleImpl(Model.Battle battle, MapPoint location)
        {
            _battle = battle;
            _location = location;
        }

        public string Id()
        {
            return _battle.Id;
        }

        public string GetAttackerName()
        {
            return _battle.AttackerName;
        }

        public string GetAttackerUserId()
        {
            return _battle.AttackerUserId;
        }

        /// <summary>
        /// Returns the same TravelProgress field as GetTravelProgress.
        /// </summary>
        public float PercrentageTravelComplete()
        {
            return _battle.TravelProgress;
        }

        public string BattleType()
        {
            return _battle.BattleType;
        }

        /// <summary>
        /// A battle counts as travelling while progress is below 1. For example, 0.75 gives true,
        /// while 1.0 or more gives false.
        /// </summary>
        public bool IsTravelling()
        {
            return PercrentageTravelComplete() < 1;
        }

        public bool IsDetected()
        {
            return _battle.Detected;
        }

        public long GetTravelTimeRemaining()
        {
            return _battle.TravelTimeRemaining;
        }

        public float GetTravelProgress()
        {
            return _battle.TravelProgress;
        }

        public CustomDateTime GetEngagementTime()
        {
            return _battle.LocalEngagementTime;
        }

        public long GetTimeTillAttack()
        {
            return _battle.TimeUntilAttack;
        }

        public TravelPath GetPathToDefender()
        {
            return _battle.Path;
        }

        public int GetTotalAp()
        {
            return _battle.TotalAp;
        }

        public int GetCurrentAp()
        {
            return _battle.CurrentAp;
        }

        /// <summary>
        /// Asserts a positive total before dividing. The cast to float avoids integer division: 30
        /// current of 120 total gives 0.25, where plain int division would give 0.
        /// </summary>
        public float GetAttackerApPercentage()
        {
            Utils.Assert(GetTotalAp() > 0);
            return (float)GetCurrentAp() / GetTotalAp();
        }

        public int GetAttackerCommanderId()
        {
            return _battle.AttackerCommanderId;
        }
        
        public int GetAttackerCommanderLevel()
        {
            return _battle.AttackerCommanderLevel;
        }
    }
}
