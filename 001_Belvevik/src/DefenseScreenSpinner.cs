/*
 * Fades its UIPanel toward visible or hidden at 2 alpha per second, depending on ShowSpinner.
 * While AnimateGrow is set, the spinner grows at 3 units per second until its x scale reaches 1.4.
 * Then the flag is cleared and the spinner shrinks at 1 per second back toward 1.
 */
using UnityEngine;

public class DefenseScreenSpinner : MonoBehaviour
{
    [SerializeField]
    private UISprite _spinner;

    public bool AnimateGrow;
    public bool ShowSpinner;
    private UIPanel _panel;

    private void Awake()
    {
        _panel = GetComponent<UIPanel>();
        // Starts hidden, so the panel appears only after ShowSpinner is set.
        _panel.alpha = 0.0f;
    }



    private void Update()
    {
        if (AnimateGrow)
        {
            if (_spinner.transform.localScale.x < 1.4f)
            {
                _spinner.transform.localScale += Time.deltaTime*Vector3.one*3.0f;
            }
            else
            {
                AnimateGrow = false;
            }
        }
        if (!AnimateGrow)
        {
            if (_spinner.transform.localScale.x > 1.0f)
            {
                _spinner.transform.localScale -= Time.deltaTime * Vector3.one;
            }            
        }


        if (ShowSpinner)
        {
            _panel.alpha = Mathf.Clamp01(_panel.alpha + Time.deltaTime * 2.0f);
        }
        else
        {
            _panel.alpha = Mathf.Clamp01(_panel.alpha - Time.deltaTime * 2.0f);
        }

    }


}
