/*
 * Shows how far a rank moved. The sign of the movement picks an up, down or steady sprite and that
 * sprite's offset, and the label shows the size of the move in green or red, or stays empty when
 * nothing changed.
 */
using System;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class RankMovementWidget : MonoBehaviour
{
  [SerializeField]
  protected UILabel _numberLabel = null;
  [SerializeField]
  protected UISprite _icon = null;

  /// <summary>
  /// The steady sprite sits 8 units lower than the up and down sprites, which share one offset.
  /// </summary>
  private static readonly Vector3 NO_CHANGE_POSITION = new Vector3(25, -24, 0);
  private static readonly Vector3 MOVE_POSITION = new Vector3(25, -16, 0);

  private static readonly string UP_ICON_NAME = "leaderboard_up_green";
  private static readonly string DOWN_ICON_NAME = "leaderboard_down_red";
  private static readonly string NOCHANGE_ICON_NAME = "leaderboard_steady_grey";

  public void SetMovement(int movement)
  {
    if (movement > 0)
    {
      _icon.spriteName = UP_ICON_NAME;
      _icon.transform.localPosition = MOVE_POSITION;
      _numberLabel.text = movement.LocalizeNumber();
      _numberLabel.color = Utilities.KOTR_Green_Color;
    }
    else if (movement < 0)
    {
      _icon.spriteName = DOWN_ICON_NAME;
      _icon.transform.localPosition = MOVE_POSITION;
      _numberLabel.color = Utilities.KOTR_Red_Color;
      // Math.Abs drops the sign, so a drop of -5 reads as 5, and the red colour and down arrow
      // carry the direction.
      _numberLabel.text = Math.Abs(movement).LocalizeNumber();
    }
    else
    {
      _icon.spriteName = NOCHANGE_ICON_NAME;
      _icon.transform.localPosition = NO_CHANGE_POSITION;
      _numberLabel.text = string.Empty;
    }
  }
}
