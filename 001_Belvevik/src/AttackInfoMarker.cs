/*
 * Holds a revealed flag and, on every set, shows exactly one of two sprites: the hidden one when
 * false and the revealed one when true.
 */
using UnityEngine;

public class AttackInfoMarker : MonoBehaviour
{
	public UISprite _hidden;
	public UISprite _revealed;

	private bool _isRevealed;

	public bool Revealed
	{
		get { return _isRevealed; }
		set
		{
			_isRevealed = value;
			_hidden.gameObject.SetActive(!_isRevealed);
			_revealed.gameObject.SetActive(_isRevealed);
		}
	}
}
