using Lumberjack;
using Anotar.Lumberjack;
using Json = fastJSON.JSON;
using Ring.Server.Model;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Updaters;

namespace Belvevik.Kotr.Model {
    /// <summary>
    /// Values start at 1, so WEAPON is 1 and BAG is 4.
    /// </summary>
    public enum EquipmentType {
        WEAPON = 1,
        SHIELD,
        ARMOUR,
        BAG
    }
}
