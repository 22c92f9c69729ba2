/*
 * Shows one troop slot as a thumbnail cut from a commander troop atlas, and passes progress,
 * overlay, out-of-action, label and count changes on to the StatusButton on the same object. Awake
 * loads the atlas, so it must run before any sprite setter, because SetImageTexture reads the
 * atlas's material and sprite rects. Availability is shown by swapping the thumbnail's shader
 * between normal and greyscale. Setting TroopState to REMOVE_ALL_BUTTON turns the slot into a
 * remove control: it shows the remove thumbnail, clears the overlays and progress, and resets
 * UnitId to 0.
 */
using Belvevik.Kotr.Services;
using UnityEngine;

[RequireComponent(typeof (StatusButton))]
public class CommanderTroopButton : MonoBehaviour
{
    private StatusButton _button;
    [SerializeField]
    private Shader _normal;
    [SerializeField]
    private Shader _greyscale;
    [SerializeField]
    private UITexture _imageTexture;
    [SerializeField]
    private UILabel _topText;
    [SerializeField]
    private UILabel _bottomText;
    /// <summary>
    /// Filled only in Awake; until then every sprite setter that reaches SetImageTexture has no
    /// atlas to read.
    /// </summary>
    private UIAtlas _troopsAtlas;
    private State _buttonState;
    /// <summary>
    /// Filled on first use by CachedButton; RequireComponent ensures the StatusButton is present on
    /// this object.
    /// </summary>
    private StatusButton _cachedButton;
    public int UnitId { get; protected set; }
    /// <summary>
    /// Mirrors the flag last passed to SetImageTexture, so it tells whether the normal or the
    /// greyscale shader is on.
    /// </summary>
    public bool AvailableMode { get; protected set; }

	public State TroopState
	{
		get
		{
	        return this._buttonState;
		}
		set
		{
			this._buttonState = value;

            // TROOP_BUTTON does no work of its own here: no troop image or UnitId is restored, so
            // a sprite setter has to follow to show a troop.
            if(this._buttonState == State.REMOVE_ALL_BUTTON)
            {
                // The remove thumbnail is drawn with available set to true, so it gets the normal
                // shader rather than greyscale.
                this.SetImageTexture("troop_thumb_65px_remove", true);
                this.CachedButton.SetImageSprite(string.Empty);
                this.CachedButton.EnableOverlaySprite(false);
                this.CachedButton.EnableOutOfActionSprite(false);
                this.SetProgress(0.0f);
                this.UnitId = 0;
            }

            // Runs for either state, so assigning TroopState always wipes any count shown by
            // SetTroopCount.
            this.CachedButton.SetBottomText(string.Empty);
		}
	}

	public void SetText(string topText, string bottomText)
    {
        // Text changes only when both labels are assigned; if either is missing, neither label is
        // touched.
        if(this._topText != null && this._bottomText != null)
		{
		    this._topText.text = topText;
		    this._bottomText.text = bottomText;
		}
	}

    private StatusButton CachedButton
    {
        get
        {
            if (this._cachedButton == null)
            {
                this._cachedButton = this.gameObject.GetComponent<StatusButton>();
            }

            return this._cachedButton;
        }
    }

    public void SetProgress(float newProgress)
    {
        this.CachedButton.Progress = newProgress;
    }

    public void SetOrcTroopSprite(int unitId, string unitType, bool available)
    {
        this.UnitId = unitId;
        this.CachedButton.SetImageSprite(string.Empty);

        // Only "range" and "cavalry" have their own thumbnails; any other value, including null,
        // falls to the infantry thumbnail.
        switch (unitType)
        {
            case "range":
            this.SetImageTexture("troop_thumb_65px_orc_ranged", available);
                break;
            case "cavalry":
            this.SetImageTexture("troop_thumb_65px_orc_mounted", available);
                break;
            default:
            this.SetImageTexture("troop_thumb_65px_orc_infantry", available);
                break;
        }
    }

    public void SetTroopSprite(int unitId, bool available)
    {
        this.UnitId = unitId;
        this.CachedButton.SetImageSprite(string.Empty);
        // The thumbnail name comes straight from the id; for example, unitId 12 looks up
        // "troop_thumb_65px_12" in the atlas.
        this.SetImageTexture(string.Format("troop_thumb_65px_{0}", unitId), available);
    }
    
    public void EnableOverlaySprite(bool enable)
    {
        this.CachedButton.EnableOverlaySprite(enable);
    }

    public void EnableOutOfActionSprite(bool enable)
    {
        this.CachedButton.EnableOutOfActionSprite(enable);
    }

    public void EnableTroopLabel(bool enable)
    {
        this.CachedButton.EnableTroopLabel(enable);
    }

	private void SetImageTexture(string spriteName, bool available)
    {
        this.AvailableMode = available;
		// Unavailable troops use the greyscale shader on the same atlas texture.
		this._imageTexture.shader = available ? this._normal : this._greyscale;
        this._imageTexture.mainTexture = this._troopsAtlas.spriteMaterial.mainTexture;
   
        // The UV rect is the sprite's outer rect within the shared atlas texture, so only that
        // region of the atlas is drawn.
        this._imageTexture.uvRect = this._troopsAtlas.GetSprite(spriteName).outer;

        // Position and size are reset on every call, and the texture's existing z is kept.
        this._imageTexture.transform.localPosition = new Vector3(32.5f, -32.5f, this._imageTexture.transform.localPosition.z);
        this._imageTexture.width = 63;
        this._imageTexture.height = 63;
    }

    public void SetTroopCount(int count)
    {
        this.CachedButton.SetBottomText(Belvevik.Shared.Utility.Locale.L10NUtils.LocalizeNumber(count));
    }

	private void Awake()
	{
        this._troopsAtlas =
            (ClientSingleton.Instance.AssetBundleManager.LoadAsset(
                @"ngui_atlases/commander_troop_image_atlas",
                typeof (UIAtlas)) as GameObject).GetComponent<UIAtlas>();
	}

	public enum State
    {
        TROOP_BUTTON,
        REMOVE_ALL_BUTTON,
    }
}
