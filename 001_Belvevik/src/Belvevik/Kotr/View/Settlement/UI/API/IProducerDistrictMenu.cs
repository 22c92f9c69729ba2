namespace Belvevik.Kotr.View.Settlement.UI.API
{
	/// <summary>
	/// A producer district's menu: the collect button, the produced amount against its cap, the rate
	/// per hour and the harvest feedback.
	/// </summary>
	public interface IProducerDistrictMenu
	{
		void SetCollectButtonHandler(OnPressCollectButton handler);
		void SetProducedAndCap(double produced, int cap);
		void SetPerHourRate(int perHourRate);
		void SetProgress(float newProgress);
		void ShowHarvestEffect();
		void ShowResourceGain(string resourceType, int resource);
	}
}
