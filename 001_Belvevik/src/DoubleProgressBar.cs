/*
 * Drives a two-layer progress bar. A main sprite shows the current percent, and a tracker sprite
 * reaches percent plus an extra amount. Each sprite is drawn either by setting fillAmount on
 * filled sprites or by scaling it along one axis up to maxWidth. ProgressUpdate is the entry
 * point: it chooses between the overflow multiplier display and a normal clamped update, passes
 * the values to ProgressUpdateImpl, stores the clamped main percent and retints. Until
 * CheckFilledSprite has run (Start calls it), the scaling path is used even for filled sprites.
 */
using UnityEngine;

public class DoubleProgressBar : MonoBehaviour {
    public enum ProgressState {
        eIncreasing,
        eDecreasing,
        eResetting,
        eNUMBER_STATES
    }

    public float ZoomMaxLimit { get; set; }

    public bool vertical = false;
    public bool tintWhenNearFull = false;

    public Color defaultTint = Color.white;
    public Color speedUpTint = Color.green;
    public Color nearFullTint = new Color(0.85f, 0.45f, 0.10f, 1.00f);

    public UISprite progressSprite;
    public UISprite trackerSprite;
    public UISprite frameSprite;

    public float nearFullPercent = 0.95f;
    public float maxWidth = 145f;

    private bool _speedUp = false;
    /// <summary>
    /// Set only by CheckFilledSprite and never reset to false; the tracker is cast to
    /// UIFilledSprite on this same flag, so both sprites have to be of the filled kind together.
    /// </summary>
    private bool _usingFilledSprites = false;
    public UILabel _multiplierLabel;
    /// <summary>
    /// Main percent clamped to 0..1, kept only for the near-full tint check.
    /// </summary>
    float _percent = 0;

	public bool _scaleWithZoom = false;

	void Start () {
        CheckFilledSprite();
        TintProgressBar();
    }

    public void CheckFilledSprite() {
		if ( progressSprite is UIFilledSprite ) {
			_usingFilledSprites = true;
		}
    }

    /// <summary>
    /// Invokes the refresher for both progress bars. Also takes care of the logic to show and update the multiplier x3,x4... 
    /// </summary>
    /// <param name="percent">Current percent.</param>
    /// <param name="extraPercent">Tracker percent.</param>
    public void ProgressUpdate( float percent, float extraPercent ) {
        // A combined total of 1.5 or more switches to multiplier mode, and the label shows the
        // ceiling: 1.2 + 0.7 = 1.9 gives "x2", and 2.1 + 0.3 = 2.4 gives "x3". In this mode the
        // bars show one full layer instead of scaled lengths.
        if(percent + extraPercent >= 1.5f)
        {
            _multiplierLabel.gameObject.SetActive(true);
            _multiplierLabel.text = "x"+(int)Mathf.Ceil(percent+extraPercent); 
			// With any extra amount the main bar is hidden and the tracker alone fills fully (0
			// and 1); otherwise only the main bar is full.
			if ( extraPercent > 0f ) {
            	ProgressUpdateImpl( 0f, 1f );
			}
			else {
				ProgressUpdateImpl( 1f, 0f );
			}
        }
        else
        {
            _multiplierLabel.gameObject.SetActive(false);
            // Below 1.5 each value is made absolute and clamped, so -0.3 draws as 0.3 and 1.2
            // draws as 1.
            ProgressUpdateImpl(Mathf.Clamp01(Mathf.Abs(percent)), Mathf.Clamp01(Mathf.Abs(extraPercent)));
        }
        // Taken from the raw percent even in multiplier mode, so percent 1.6 stores 1 and tints
        // near-full.
        _percent = Mathf.Clamp01(Mathf.Abs(percent));
        TintProgressBar();
    }
    private void UpdateProgressColor(Color newColor)
    {
        // Assigning color also overwrites alpha, so the previous alpha is saved and restored to
        // keep the sprite's transparency across the tint change.
        float alpha = progressSprite.alpha;
        progressSprite.color = newColor;
        progressSprite.alpha = alpha;
    }
    private void TintProgressBar()
    {
        if(tintWhenNearFull)
        {
            // Approximately also catches a value such as 0.95 that arrives slightly below the
            // threshold, which a plain comparison would miss.
            if (Mathf.Approximately(_percent, nearFullPercent) || _percent > nearFullPercent)
            {
                UpdateProgressColor(nearFullTint);
            }
            else
            {
                UpdateProgressColor(defaultTint);
            }
        }
        else
        {
            UpdateProgressColor(defaultTint);
        }
    }

    // Main implemntation of the progressbar, support filledsprites and the normal ones
	private void ProgressUpdateImpl( float percent, float extraPercent ) {
		// Zero or negative hides the sprite rather than scaling it down to nothing.
		if ( percent <= 0f ) {
			progressSprite.gameObject.SetActive( false );
		}
		else {
			progressSprite.gameObject.SetActive( true );
			if ( _usingFilledSprites ) {
				( (UIFilledSprite)progressSprite ).fillAmount = percent;
			}
			else {
				// Only the axis chosen by vertical is scaled, to maxWidth * percent: with the
				// default 145 and percent 0.4 that is 58. The other axes keep their current scale.
				progressSprite.transform.localScale = new Vector3( vertical ? progressSprite.transform.localScale.x : maxWidth * percent,
													   		   	   vertical ? maxWidth * percent : progressSprite.transform.localScale.y,
																   progressSprite.transform.localScale.z );
			}
		}

		if ( extraPercent <= 0f ) {
			// Null is checked only on the hide path; showing the tracker with a positive extra
			// amount needs it assigned.
			if ( trackerSprite != null ) {
			    trackerSprite.gameObject.SetActive( false );
			}
		}
		else {
			trackerSprite.gameObject.SetActive( true );
			if ( _usingFilledSprites ) {
				( (UIFilledSprite)trackerSprite ).fillAmount = ( percent + extraPercent );
			}
			else {
				trackerSprite.transform.localScale = new Vector3( vertical ? trackerSprite.transform.localScale.x : maxWidth * ( percent + extraPercent ),
                                                      		      vertical ? maxWidth * ( percent + extraPercent ) : trackerSprite.transform.localScale.y,
                                                                  trackerSprite.transform.localScale.z );
			}
		}
	}

    public bool SpeedUp { 
        get {
            return _speedUp;
        }
        set {
            _speedUp = value;
            // The frame is optional; without it only the stored flag changes.
            if(frameSprite != null)
            {
                if(_speedUp) {
                    frameSprite.color = speedUpTint;
                } else {
                    frameSprite.color = defaultTint;
                }
            }
        }
    }

	public void CorrectZoom( float sceneZoom ) { 
		if ( _scaleWithZoom ) {
			// Uniform x/y scale of ZoomMaxLimit / sceneZoom, e.g. limit 2 at zoom 4 gives 0.5.
			transform.localScale = new Vector3( ZoomMaxLimit / sceneZoom, ZoomMaxLimit / sceneZoom, 1 );
		}
	}
}
