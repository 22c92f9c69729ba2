/*
 * Shows one kingdom's sigil in a UISprite. Setup runs once, from whichever of Awake, Start,
 * OnDestroy or SetupSigilOwner comes first, and binds the sprite and SigilManager; a sigil flagged
 * as ours also takes the player's user id at that point. SetupSprite requests the sigil for the
 * stored user id, and SetSigilCallback switches the sprite to the sigil atlas, sizes it to the
 * configured height and fades it in. RefreshSigilLink repeats SetupSprite every second while the
 * object is active. CREATE_AND_DESTROY mode sets up the sprite in Start and clears the owner on
 * destroy.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Kotr.Services;
using Belvevik.Shared.UI;

public class SigilSpriteController : MediatedUi
{
    #region public properties

    public string UserId
    {
        get;
        protected set;
    }

    public string KingdomName
    {
        get;
        protected set;
    }

    public bool IsOurSigil
    {
        get { return _ourSigil; }
    }

    public UISprite Sprite
    {
        get { return _sprite; }
    }

    public float Height
    {
        get { return _spriteHeight; }
        set { _spriteHeight = value; }
    }

    #endregion

    public enum SigilReferenceMode
    {
        CREATE_AND_DESTROY,
        MANUAL
    };

    [SerializeField]
    SigilReferenceMode _referenceMode;
    [SerializeField] bool _ourSigil;
    [SerializeField] float _spriteHeight;
    [SerializeField]
    UISprite _sprite;

    SigilManager _sigilManager;

    bool _setup = false;

    #region Unity MonoBehaviour

    protected override void Awake()
    {
        base.Awake();
        SetupIfRequired();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SetupIfRequired();

        if (_referenceMode == SigilReferenceMode.CREATE_AND_DESTROY )
        {
            ReleaseSprite();
        }
    }

    void Start()
    {
        SetupIfRequired();

        if ( _referenceMode == SigilReferenceMode.CREATE_AND_DESTROY )
        {
            SetupSprite();
        }

        StartCoroutine(RefreshSigilLink());
    }

    void OnEnable()
    {
        StartCoroutine(RefreshSigilLink());
    }

    #endregion



    #region Public methods

    public void SetupForPlayerKingdom()
    {
        SetupSigilOwner(SettlementService.GetUserId(), SettlementService.GetKingdomName(), true);
    }
    public void SetupSigilOwner( string userId, string kingdomName, bool setupSprite = true )
    {
        SetupIfRequired();
        UserId = userId;
        KingdomName = kingdomName;

        if ( setupSprite )
        {
            SetupSprite();
        }
    }

    /// <summary>
    /// Does nothing until setup has run and a user id is set. Alpha drops to 0 only when
    /// SigilManager has no config cached for the id, so the later fade starts from invisible.
    /// </summary>
    public void SetupSprite()
    {
        if(!_setup) return;

        if ( !HasSetupSpriteData() )
        {
            return;
        }

        if ( !_sigilManager.HasSigilConfig(UserId) )
        {
            _sprite.alpha = 0.0f;
        }

        _sigilManager.RequestSigil(UserId, SetSigilCallback);

        if ( _spriteHeight > 0.0f )
        {
            Belvevik.Shared.Utility.Utilities.ScaleCrest( _sprite, _spriteHeight );
        }
    }

    public void ReleaseSprite()
    {
        UserId = string.Empty;
        KingdomName = string.Empty;
    }

    #endregion



    #region private methods

    /// <summary>
    /// Pixel size comes from the sprite's outer rect, scaled by the texture size when the atlas
    /// uses texture coordinates, and the width is also divided by 1.2. For example, in pixel
    /// coordinates an outer rect of 126×125 with height 60 gives pixelWidth round(126/1.2) = 105
    /// and factor 60/125 = 0.48, so the sprite becomes 50×60. A height of 0 or less keeps the raw
    /// pixel size.
    /// </summary>
    void SetSigilCallback( string userID, UIAtlas.Sprite sprite )
    {
        if ( _sprite == null || sprite == null )
        {
            return;
        }

        UIAtlas sigilAtlas = _sigilManager.GetAtlas();
        _sprite.atlas = sigilAtlas;
        _sprite.spriteName = sprite.name;
        _sprite.MarkAsChanged();
        _sprite.UpdateUVs(true);
        var pixel = sprite;
        if (pixel == null) return;

        
        var isTextureCoords = sigilAtlas.coordinates == UIAtlas.Coordinates.TexCoords;
        var outerPixelRect = pixel.outer;
        var scalar = 1.2f;
        var pixelHeight = Mathf.RoundToInt(Mathf.Abs(outerPixelRect.height * (isTextureCoords ? sigilAtlas.texture.height : 1.0f)));
        var pixelWidth =Mathf.RoundToInt(Mathf.Abs(outerPixelRect.width * (isTextureCoords ? sigilAtlas.texture.width : 1.0f)/scalar));
        // The guard avoids dividing by a zero pixel height.
        var factor = pixelHeight > 0f ? _spriteHeight/pixelHeight : 1f;

        _sprite.height = _spriteHeight > 0.0f ? UnityEngine.Mathf.RoundToInt(pixelHeight * factor) : pixelHeight;
        _sprite.width = _spriteHeight > 0.0f ? UnityEngine.Mathf.RoundToInt(pixelWidth * factor) : pixelWidth;


        // Coroutines can't be started on an inactive object, so the fade is skipped in that case.
        if (gameObject.activeInHierarchy) StartCoroutine(FadeInSigil());
    }

    /// <summary>
    /// Alpha rises by 2 per second, so from 0 it reaches 1 in about half a second; Clamp01 caps it
    /// at 1, which ends the loop.
    /// </summary>
    IEnumerator FadeInSigil()
    {
        while(_sprite.alpha < 1.0f)
        {
            yield return null;
            _sprite.alpha = Mathf.Clamp01(_sprite.alpha + Time.deltaTime * 2f);
        }
    }

    void SetupIfRequired()
    {
        if ( !_setup )
        {
            // This flag is set before SetupForPlayerKingdom runs, because that path calls back
            // into this method and must find setup already done.
            _setup = true;

            if ( _sprite == null )
            {
                _sprite = GetComponent<UISprite>();
                _sprite.alpha = 0.0f;
            }

            _sigilManager = ClientSingleton.Instance.SigilManager;
            UserId = string.Empty;
            KingdomName = string.Empty;

            if ( _ourSigil )
            {
                SetupForPlayerKingdom();
            }
        }
    }

    bool HasSetupSpriteData()
    {
        return !string.IsNullOrEmpty(UserId);
    }

    bool HasReleaseSpriteData()
    {
        return !string.IsNullOrEmpty(UserId);
    }

    IEnumerator RefreshSigilLink()
    {
        // The random first wait of 0.3 to 0.7 seconds staggers instances so they don't all refresh
        // on the same frame.
        yield return new WaitForSeconds(Random.Range(0.3f, 0.7f));
        while (gameObject.activeInHierarchy)
        {
            SetupSprite();
            yield return new WaitForSeconds(1f);
        }
    }

    #endregion
}
