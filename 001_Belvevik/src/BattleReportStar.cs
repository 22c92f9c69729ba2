/*
 * Shows one of three star graphics by switching between three child objects for a given state.
 */
using UnityEngine;

public class BattleReportStar : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private GameObject _dark;

    [SerializeField]
    private GameObject _white;

    [SerializeField]
    private GameObject _gold;

    #endregion

    #region Public Functions

    /// <summary>
    /// Each case turns one object on and the other two off, so after DARK, WHITE or GOLD exactly
    /// one is visible. Any other value leaves all three as they were.
    /// </summary>
    public void SetState(StarState newState)
    {
        switch (newState)
        {
            case StarState.DARK:
            {
                _dark.SetActive(true);
                _white.SetActive(false);
                _gold.SetActive(false);
                break;
            }
            case StarState.WHITE:
            {
                _dark.SetActive(false);
                _white.SetActive(true);
                _gold.SetActive(false);
                break;
            }
            case StarState.GOLD:
            {
                _dark.SetActive(false);
                _white.SetActive(false);
                _gold.SetActive(true);
                break;
            }
        }
    }

    #endregion

    public enum StarState
    {
        DARK,
        WHITE,
        GOLD
    }
}
