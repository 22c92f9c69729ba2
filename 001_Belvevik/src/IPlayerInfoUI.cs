/// <summary>
/// currentXp is relative to the level start, not a running total. With levelStartXP 1000 and
/// levelEndXP 1500 it ranges from 0 to 500, and 250 is halfway. Both scores are nullable, and
/// UpdateXP takes neither.
/// </summary>
public interface IPlayerInfoUI
{
    /// <summary>
    /// Updates and Initialies all values
    /// </summary>
    /// <param name="currentLevel">The player's level</param>
    /// <param name="currentXp">The player's current XP [0 - (levelEndXp - levelStartXp)]</param>
    /// <param name="levelStartXP">The XP the level starts at</param>
    /// <param name="levelEndXP">The XP the level ends at</param>
    /// <param name="battleRatingScore">Optional parameter for Battle Rating Score</param>
    /// <param name="militaryMightScore">Optional parameter for Military Might Score</param>
    void SetInitialValues(int currentLevel, long currentXp, long levelStartXP, long levelEndXP, long? battleRatingScore, long? militaryMightScore);

    /// <summary>
    /// Updates all values
    /// </summary>
    /// <param name="currentLevel">The player's level</param>
    /// <param name="currentXp">The player's current XP [0 - (levelEndXp - levelStartXp)]</param>
    /// <param name="levelStartXP">The XP the level starts at</param>
    /// <param name="levelEndXP">The XP the level ends at</param>
    /// <param name="battleRatingScore">Optional parameter for Battle Rating Score</param>
    /// <param name="militaryMightScore">Optional parameter for Military Might Score</param>
    void UpdateAllValues(int currentLevel, long currentXp, long levelStartXP, long levelEndXP, long? battleRatingScore, long? militaryMightScore);

    /// <summary>
    /// Updates the XP and the bar
    /// </summary>
    /// <param name="currentLevel">The player's level</param>
    /// <param name="currentXp">The player's current XP [0 - (levelEndXp - levelStartXp)]</param>
    /// <param name="levelStartXP">The XP the level starts at</param>
    /// <param name="levelEndXP">The XP the level ends at</param>
    void UpdateXP(int currentLevel, long currentXp, long levelStartXP, long levelEndXP);
}
