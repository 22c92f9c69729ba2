/*
 * Sizes a background sprite and positions a message label to fit an x by y area, optionally
 * setting the label text first.
 */
using System;
using UnityEngine;

public class ComingSoonWidget : MonoBehaviour {

	[SerializeField]
	private UILabel _messageLabel = null;

	[SerializeField]
	private UISprite _background = null;

	public void SetSize(float x, float y, string localizedText)
	{
		_messageLabel.text = localizedText;
		SetSize(x, y);
	}

	public void SetSize(float x, float y)
	{
		_background.width = Convert.ToInt32(x);
		_background.height = Convert.ToInt32(y);

		_messageLabel.width = Mathf.RoundToInt(x);

		// Centres the label in the area, measured downward from the origin; for example, 200 by
		// 100 places it at (100, -50, -1).
		_messageLabel.gameObject.transform.localPosition = new Vector3(x * 0.5f, y * -0.5f, -1);

	}
}
