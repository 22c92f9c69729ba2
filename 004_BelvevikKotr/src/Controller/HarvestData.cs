
/*
 * Wraps one integer amount, which only the constructor assigns and which stays readable afterward.
 */
namespace Belvevik.Kotr.Controller
{
    public class HarvestData
    {
        public HarvestData(int amount)
        {
            Amount = amount;
        }

        public int Amount { get; private set; }
    }
}
