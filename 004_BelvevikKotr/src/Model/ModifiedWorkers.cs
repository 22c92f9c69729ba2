/*
 * Records a worker count change for one district, from the old count to the new count.
 */
#region


#endregion

namespace Belvevik.Kotr.Model {
    public struct ModifiedWorkers {
        public string districtId;
        public int from;
        public int to;
    }
}
