/*
 * Contract for a scrolling grid of status buttons, covering arrow toggles, width and background
 * layout, and commander roster counts.
 */
using UnityEngine;

public interface IStatusButtonScrollingGrid
{
    void EnableArrowButtons(bool enable);
    void SetGridWidth(float width, Vector2 offset, bool showBackground, Vector2 backgroundSize);
    void Add(StatusButton button);
    void SetMaxNumCommanders(int maxCommanders);
    void SetNumCommandersRostered(int rosteredCommanders);
}
