using UnityEngine;

namespace Belvevik.Kotr.Services
{
	/// <summary>
	/// Spinner that sits on the ClientSingleton object and is shown while a scene switch is under
	/// way. When the engine reports a loaded level it tells ClientSingleton, which passes the news to
	/// its managers.
	/// </summary>
	public class SceneSwitchSpinner : MonoBehaviour
	{
		public bool IsShowing { get; private set; }

		public void Show()
		{
			IsShowing = true;
		}

		public void Hide()
		{
			IsShowing = false;
		}

		void OnLevelWasLoaded(int level)
		{
			ClientSingleton.Instance.LevelWasLoaded(level);
		}
	}
}
