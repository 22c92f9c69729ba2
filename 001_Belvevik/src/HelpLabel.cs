/*
 * At Start, creates a "HelperLabel" prefab under this object and fills it with localized help
 * text, the chosen font, an optional background and outline, and a layout picked by pivot. SetText
 * replaces the key; once the prefab exists, it also relocalizes the label. Before Start, it only
 * stores the key for Start to use. A saved PlayerPrefs "helpLabels" value of 0 hides the object.
 */
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class HelpLabel : MonoBehaviour
{
	[SerializeField] private string _localizeKey;
	[SerializeField] private UIFont _font;
	[SerializeField] private UIWidget.Pivot _pivot;
	[SerializeField] private bool _hasBG;
	[SerializeField] private bool _hasOutline;

	private GameObject _helperGO;

	public void SetText (string text) {
        _localizeKey = text;
		if (_helperGO != null) {
			// Includes inactive children and takes the first UILabel found.
			var helperLabel = _helperGO.GetComponentsInChildren<UILabel> (true) [0];
			if (!string.IsNullOrEmpty (_localizeKey)) {
				// Unlike in Start, this text is not passed through ToUpperDigit. An empty or null
				// key leaves the old text in place.
				helperLabel.text = L10NUtils.Localize(text);
			}
        }
	}

	// Use this for initialization
	private void Start ()
	{
        GameObject helperGO = Utilities.InstantiatePrefab("HelperLabel", gameObject, true);
        _helperGO = helperGO;
		UILabel helperLabel = helperGO.GetComponentInChildren<UILabel>();
		if (!string.IsNullOrEmpty (_localizeKey)) {
			helperLabel.text = L10NUtils.Localize (_localizeKey).ToUpperDigit();
		}
		helperLabel.font = _font;
		UISprite helperBG = helperGO.GetComponentInChildren<UISprite>();
        // The background object always comes with the prefab; it is only hidden when _hasBG is
        // false.
        helperBG.gameObject.SetActive(_hasBG);
        if (_hasOutline)
        {
			helperLabel.effectStyle = UILabel.Effect.Outline;
            helperLabel.effectDistance = new Vector2(1, 1);
            helperLabel.effectColor = Color.black;
        }
		
		// Hacky. 
		// We're going to set the local positions and adjust the UISprite width so it matches the text width. 

		switch (_pivot) {

		// Left resets the prefab position and only changes the background sprite. Right and Top
		// also move the label, and only Top resizes the label and background. Any other pivot
		// keeps the prefab's layout.
		case UIWidget.Pivot.Left:
			helperGO.transform.localPosition = new Vector3 (0, 0, 0);
			helperBG.spriteName = "help_bg_left";
				break;
		case UIWidget.Pivot.Right:
			helperGO.transform.localPosition = new Vector3 (-150, 0f, 0);
			helperLabel.transform.localPosition = new Vector3 (80, 0f, -1);
			helperBG.spriteName = "help_bg_right";
			break;
		case UIWidget.Pivot.Top:
			helperGO.transform.localPosition = new Vector3 (-100, -16, 0);
			helperLabel.transform.localPosition = new Vector3 (65, -12f, -1);
			// This is set in the prefab. Ugh, could be difficult to maintain. 
			helperLabel.width = 115;
			helperBG.spriteName = "help_bg_top";
			helperBG.width = 130;
			helperBG.height = 48;
			break;
		}

        // Returns -1 when the key was never saved, so labels stay visible by default; only exactly
        // 0 hides them.
        int helpLabels = PlayerPrefs.GetInt("helpLabels", -1);
        if (helpLabels == 0)
        {
            gameObject.SetActive(false);
        }
    }
}
