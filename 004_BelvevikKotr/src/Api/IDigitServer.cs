#region

using Belvevik.Kotr.Api.Web;
using Belvevik.Kotr.Service;
using RngDigitAccountApi;

#endregion

namespace Belvevik.Kotr.Api {
    public enum RewardType {
        GOLD,
        SILVER,
        TROOPS
    }

    /// <summary>
    /// When valid is false, spend carries no usable total and should not be trusted.
    /// </summary>
    public delegate void OnTotalSpendReceived(bool valid, double spend);
}
