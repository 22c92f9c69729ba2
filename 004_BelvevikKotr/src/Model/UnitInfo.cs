/*
 * Holds a unit id, its count and whether it is unlocked; outside subclasses these values are fixed
 * after construction.
 */
namespace Belvevik.Kotr.Model
{
    public class UnitInfo 
    {
        public UnitInfo(int id, int count, bool unlocked)
        {
            Id = id;
            Count = count;
            Unlocked = unlocked;

        }
        public int Id { get; protected set; }
        public int Count { get; protected set; }
        public bool Unlocked { get; protected set; }
    }
}
