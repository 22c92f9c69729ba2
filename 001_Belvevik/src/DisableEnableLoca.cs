/*
 * Hides its GameObject while the current language equals disableLanguage, checking at Start and
 * whenever OnLocalize passes a Localization.
 */
using UnityEngine;

public class DisableEnableLoca : MonoBehaviour
{
    public string disableLanguage;

    private void OnLocalize(Localization loc)
    {
        Validate(loc);
    }

    private void Validate(Localization loc)
    {
        this.gameObject.SetActive(loc.GetCurrentLanguage() != disableLanguage);
    }

    private void Start()
    {
        if (Localization.instance != null)
        {
            Validate(Localization.instance);
        }
    }
}
