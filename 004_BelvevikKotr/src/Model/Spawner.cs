/*
 * A District whose constructor passes its spec id, upgrade lists and worker figures through
 * unchanged and adds the SPAWNER value as its district kind.
 */
using System.Collections;
using Belvevik.Kotr.Context;

namespace Belvevik.Kotr.Model
{
    public class Spawner : District
    {
        public Spawner(string specId, ArrayList completedUpgrades, ArrayList damagedUpgrades, int numWorkers, int workerCap, int workerEfficiency) : 
                                base(specId, completedUpgrades, damagedUpgrades, numWorkers, workerCap, workerEfficiency, SPAWNER)
        {

        }
    }
}
