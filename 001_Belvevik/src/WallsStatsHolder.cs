/*
 * Shows a wall's hit points and animates the label from the value currently shown to each new
 * value.
 */
using UnityEngine;

public class WallsStatsHolder : MonoBehaviour
{
    [SerializeField]
    private UILabel _hpValue;

    private void Awake()
    {
        _hpValue.text = "0";
    }

	public void SetData(int hp)
    {
        int currentHP = 0;
        // The label's current text is the tween's start, and unparsable text starts at 0; for
        // example, "250" to 400 counts up over one second with ease-out.
        int.TryParse(_hpValue.text, out currentHP);
        TweenLabelCount t = TweenLabelCount.Begin(_hpValue, 1f, currentHP, hp);
        t.method = UITweener.Method.EaseOut;
    }
}
