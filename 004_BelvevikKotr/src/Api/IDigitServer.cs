/*
 * Declares the reward currency kinds and the callback that reports whether a total-spend figure is
 * valid.
 */
#region

using Belvevik.Kotr.Service;

#endregion

namespace Belvevik.Kotr.Api {
    public enum RewardType {
        GOLD,
        SILVER,
        TROOPS
    }

    public delegate void OnTotalSpendReceived(bool valid, double spend);
}
