using Belvevik.Kotr.View.Shared.Mil2;

/// <summary>
/// A resource icon with its count, as the market rows show the resource being traded.
/// </summary>
public class SingleResource : SingleDistrictGridItem
{
}
