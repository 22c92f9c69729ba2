/*
 * Slides a panel between reveal and dismiss positions with a spring, showing an optional touch
 * blocker while it is out and refreshing the parent UIPanel around each move; subclasses hook
 * StartRevealing and DismissedComplete.
 */
using UnityEngine;
using Belvevik.Shared.UI;

public class PopoutPanel : MediatedUi {
    public GameObject popoutTouchStopper;
    public Vector3 revealPosition;
    public Vector3 dismissPosition;
    public float revealStrength = 20;
    protected virtual void StartRevealing() {
    }
    protected virtual void DismissedComplete() {
    }
    /// <summary>
    /// Needs a parent transform; returns null when the parent has no UIPanel, a case
    /// RefreshParentPanel allows for.
    /// </summary>
    protected UIPanel GetParentPanel() {
        return gameObject.transform.parent.gameObject.GetComponent<UIPanel>();
    }
    protected void RefreshParentPanel() {
        UIPanel p = GetParentPanel();
        if (p != null) {
            p.Refresh();
        }
    }
    public void RevealPanel() {
        // Skips the spring when the panel is already at the reveal position.
        if (transform.localPosition != revealPosition) {
            StartRevealing();
            RefreshParentPanel();
            if(popoutTouchStopper != null) {
                popoutTouchStopper.SetActive(true);
            }
            SpringPosition sp = SpringPosition.Begin(gameObject, revealPosition, revealStrength);
            sp.eventReceiver = gameObject;
            // SpringPosition calls these methods by name on eventReceiver when it settles, so
            // renaming PanelRevealed or PanelDismissed breaks the callbacks.
            sp.callWhenFinished = "PanelRevealed";
            RefreshParentPanel();
        }
    }
    public void DismissPanel() {
        SpringPosition sp = SpringPosition.Begin(gameObject, dismissPosition, revealStrength);
        sp.eventReceiver = gameObject;
        sp.callWhenFinished = "PanelDismissed";
    }
    public void PanelDismissed() {
        if(popoutTouchStopper != null) {
            popoutTouchStopper.SetActive(false);
        }
        DismissedComplete();
        RefreshParentPanel();
    }
    public void PanelRevealed() {
    }
}
