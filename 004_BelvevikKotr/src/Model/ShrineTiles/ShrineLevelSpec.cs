/*
 * Holds a minimum and maximum level read from min_level and max_level; the values are stored as
 * read, with no check that the minimum does not exceed the maximum.
 */
namespace Belvevik.Kotr.Model.ShrineTiles
{
    public class ShrineLevelSpec
    {
        public ShrineLevelSpec(int min, int max)
        {
            MinLevel = min;
            MaxLevel = max;
        }

        public int MinLevel { get; protected set; }
        public int MaxLevel { get; protected set; }

        public static ShrineLevelSpec FromJson(JsonNode json)
        {
            var min = (int)json["min_level"].i;
            var max = (int)json["max_level"].i;

            return new ShrineLevelSpec(min, max);
        }
    }
}
