/*
 * Base widget that shows and hides with a two-step scale animation and closes from a button. Show
 * grows to 1.05 over 95% of the duration, then settles at 1 before NotifyShowComplete. Hide swells
 * to 1.05 briefly, then shrinks to 0.001 before NotifyHideComplete.
 */
using Belvevik.Lumberjack;
using Belvevik.Shared.UI.Widget.API;
using UnityEngine;

public abstract class DigitPanel : ShowableWidget {
    public UIImageButton _closeButton;

    protected Vector3 ScaleAnimMaxScale { get; set; }
    protected float ScaleAnimDuration { get; set; }

    protected override void Awake() {
        base.Awake();
        // _closeButton must be assigned in the inspector, since Awake reads it without a check.
        UIEventListener.Get(_closeButton.gameObject).onClick += OnCloseClick;
        ScaleAnimMaxScale = new Vector3(1.05f, 1.05f, 1f);
        ScaleAnimDuration = 0.5f;
    }

    protected void OnCloseClick(GameObject go) {
        // Scaling this widget messes with the AnimateToRandomPoint() method
        // used by the spinner. Therefore it's important to cancel this invoke,
        // if any.
        try {
            if (IsInvoking("PeriodicUpdate")) {
                CancelInvoke("PeriodicUpdate");
            }
        } catch (System.Exception e) {
            // A failure here is only logged; the panel still hides.
            Logger.LogUi(LogLevel.ERROR, string.Format("Exception occurred from CancelInvoke (msg: {0})", e.Message));
        }

        Hide();
    }

    public override void Show() {
        // Ignored while shown or mid-transition, so repeated calls cannot restart the animation.
        if (Shown || InViewTransition) {
            return;
        }

        base.Show();
        // Callbacks are passed by name as strings, so renaming ShowScaleUpComplete or
        // HideScaleUpComplete breaks the chain. With the default 0.5 s, the two steps last 0.475 s
        // and 0.025 s.
        ChangeScale(ScaleAnimMaxScale, "ShowScaleUpComplete", gameObject, ScaleAnimDuration * .95f);
    }

    private void ShowScaleUpComplete() {
        ChangeScale(Vector3.one, "NotifyShowComplete", gameObject, ScaleAnimDuration * .05f);
    }

    public override void Hide() {
        if (!Shown || InViewTransition) {
            return;
        }

        base.Hide();
        ChangeScale(ScaleAnimMaxScale, "HideScaleUpComplete", gameObject, ScaleAnimDuration * .05f);
    }

    private void HideScaleUpComplete() {
        ChangeScale(Vector3.one * 0.001f, "NotifyHideComplete", gameObject, ScaleAnimDuration * .95f);
    }
} 
