/*
 * Shows one of two startup notices, chosen by the serialized _maintenanceMode flag. The first is
 * an out-of-date message with the update button shown; the second is a maintenance message with
 * the button left hidden.
 */
using UnityEngine;
using Belvevik.Shared.Utility.Locale;

public class AppVersionChange : MonoBehaviour
{
	[SerializeField]
	private GameObject _updateButton;

	[SerializeField]
	private UIEventListener _updateButtonEL;

	[SerializeField]
	private UILabel _messageLabel;

	[SerializeField]
	private bool _maintenanceMode;

	[SerializeField]
	private UIEventListener _viewForums = null;

	private void Start()
	{
		// Each handler is removed before it is added, so the listener is held only once even if it
		// was already attached.
		if (_viewForums != null) {
			_viewForums.onClick -= OnViewForumsClick;
			_viewForums.onClick += OnViewForumsClick;
		}

		if (_updateButtonEL != null) {
			_updateButtonEL.onClick -= GoToAppStore;
			_updateButtonEL.onClick += GoToAppStore;
		}

		// The update button starts hidden and is turned back on only on the out-of-date path
		// below.
		if (_updateButton != null) {	
			_updateButton.SetActive (false);
		}

		if (!_maintenanceMode) {
			_messageLabel.text = L10NUtils.Localize ("outofdate_other");
			_updateButton.SetActive (true);
		} else {
			_messageLabel.text = L10NUtils.Localize ("maintenance_mode");
		}
	}

	private void GoToAppStore(GameObject obj)
	{
		CrossComs.GoToAppStore ();
	}

	private void OnViewForumsClick(GameObject go) {
		Application.OpenURL ("http://community.example/forums/forumdisplay.php?1188");
	}
}
