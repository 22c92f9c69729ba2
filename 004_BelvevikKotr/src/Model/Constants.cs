/*
 * Numbers the resource kinds and the city district slots, each starting at zero.
 */
#region

using System;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.WorldMap;
using Random = UnityEngine.Random;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.Info;

#endregion
namespace Belvevik.Kotr.Model {
    public enum ResourceTypes {
        ORE = 0,
        FOOD,
        TIMBER,
        STONE,
        SILVER,
        WORKER
    }
}

namespace Belvevik.Kotr.Service {
    /// <summary>
    /// The order differs from ResourceTypes: TIMBER_PRODUCTION is 1 but TIMBER is 2. Casting
    /// between the two enums gives the wrong resource.
    /// </summary>
    public enum DistrictIndex {
        KEEP = 0,
        TIMBER_PRODUCTION,
        STONE_PRODUCTION,
        ORE_PRODUCTION,
        FOOD_PRODUCTION
    }
}
