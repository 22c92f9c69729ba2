/// <summary>
/// The information strip a radial menu may show under its ring.
/// </summary>
public interface IRadialFooter
{
}
