/*
 * Each frame keeps _target active only while the PremiumButton under _premiumButtonGO has a
 * non-zero PremiumValue, repeating the lookup until a button is found.
 */
using UnityEngine;

public class DisableWhenFree : MonoBehaviour {

    [SerializeField]
    private GameObject _premiumButtonGO;

    [SerializeField]
    private GameObject _target;

    private PremiumButton _premiumButton;

    void Update()
    {
        if (_premiumButton == null)
            _premiumButton = _premiumButtonGO.GetComponentInChildren<PremiumButton>();

        if (_premiumButton != null)
            _target.SetActive(_premiumButton.PremiumValue != 0);
    }
}
