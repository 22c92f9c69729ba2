/*
 * Abstracts parsing dates, reading the current UTC time and formatting local or UTC timestamps.
 */
namespace Belvevik.Kotr.Utility.CrossPlatform
{
    public interface IDateTimeFactory
    {
        CustomDateTime Parse(string s);
        CustomDateTime UtcNow { get; }
        string LocalizedTimestamp(CustomDateTime time);
        string UtcTimestamp(CustomDateTime time);
    }
}
