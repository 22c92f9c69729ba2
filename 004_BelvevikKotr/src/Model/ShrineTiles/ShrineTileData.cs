/*
 * Holds a minimum and maximum level pair that is set only through the constructor or by
 * subclasses.
 */
namespace Belvevik.Kotr.Model.ShrineTiles
{
    public class ShrineTileData 
    {
        public ShrineTileData(int min, int max)
        {
            MinLevel = min;
            MaxLevel = max;
        }

        public int MinLevel { get; protected set; }
        public int MaxLevel { get; protected set; }
    }
}
