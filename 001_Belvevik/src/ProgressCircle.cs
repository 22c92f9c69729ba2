/*
 * Fills a UIFilledSprite to StartPercent on Start; Progress later sets the fill amount to the
 * given value as is.
 */
using UnityEngine;

public class ProgressCircle : MonoBehaviour
{
    public float StartPercent;

    public UIFilledSprite progressSprite;

    void Start()
    {
        this.Progress(StartPercent);
    }

    public void Progress(float percent)
    {
        progressSprite.fillAmount = percent;
    }
}
