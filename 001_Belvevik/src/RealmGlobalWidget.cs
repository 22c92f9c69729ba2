/*
 * Heads a leaderboard with a localized scope title and, in realm mode only, an editable realm
 * number. Init sets the mode. The input clears itself when selected and trims trailing '|'
 * characters when deselected.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class RealmGlobalWidget : MonoBehaviour
{
	public enum Mode
	{
		REALM, GLOBAL
	};

  [SerializeField]
  private UIInput _realmInput = null;
  [SerializeField]
  private UILabel _title = null;

  public Mode ScopeMode
  {
    get;
    protected set;
  }

  private void Awake()
  {
    this._realmInput.text = string.Empty;
    this._realmInput.defaultText = string.Empty;
    // Each handler is removed before it is added, so a second Awake call cannot subscribe it
    // twice.
    this._realmInput.onDeselect -= this.OnInputDeselect;
    this._realmInput.onDeselect += this.OnInputDeselect;
    this._realmInput.onSelect -= this.OnInputSelect;
    this._realmInput.onSelect += this.OnInputSelect;
  }

  private void OnInputSelect(string str)
  {
    this._realmInput.text = string.Empty;
  }

  private void OnInputDeselect(string str)
  {
    this._realmInput.text = this._realmInput.text.TrimEnd('|');
  }

  public void Init(Mode mode, int realmId)
  {
    this.ScopeMode = mode;
    // The key is built from the enum name, so REALM looks up leaderboards_screen_REALM and GLOBAL
    // looks up leaderboards_screen_GLOBAL.
    this._title.text = string.Format("leaderboards_screen_{0}", this.ScopeMode.ToString()).Localize();
    
    this._realmInput.gameObject.SetActive(this.ScopeMode == Mode.REALM);
    if (this.ScopeMode == Mode.REALM)
    {
      this._realmInput.defaultText = realmId.LocalizeNumber();
      this._realmInput.text = realmId.LocalizeNumber();
    }
  }

  public UIInput GetRealmInput()
  {
    return this._realmInput;
  }
}
