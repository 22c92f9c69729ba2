/*
 * Holds maintenance tuning: bonus scalars for resource production and troop restoration, and a
 * list of morale states.
 */
#region

using System.Collections.Generic;
using Belvevik.Kotr.Api;

#endregion

namespace Belvevik.Kotr.Model
{
    /// <summary>
    /// One named morale level, with values for above and below its effective range, a decay factor
    /// for each side, and a hit-home cooldown and multiplier.
    /// </summary>
    public class MoraleState
    {
        private string _state;
        private float _effectiveAbove;
        private float _effectiveAboveDecayFactor;
        private float _effectiveBelow;
        private float _effectiveBelowDecayFactor;
        private float _hitHomeCooldownTime;
        private float _hitHomeMultiplier;
    }

    public class MaintenanceConfig
    {
        private float _resourceProductionBonusScalar;
        private float _unitRestoreTroopsBonusScalar;
        private List<MoraleState> _moraleStates;
    }

}
