/*
 * Holds one buff aggregation result: a base value plus an optional operation and an optional cap,
 * either of which may be null. Values are set only in the constructor.
 */
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Service;

namespace Belvevik.Kotr.Service
{
    public class BuffAggregationData
    {
        public BuffAggregationData(double resultBase, BuffOps? op, double? cap) 
        {
            ResultBase = resultBase;
            Op = op;
            Cap = cap;
        }

        public double ResultBase { get; private set; }
        public BuffOps? Op { get; private set; }
        public double? Cap { get; private set; }
    }
}
