/// <summary>
/// Pairs a commander id with the screen mode used to show it.
/// </summary>
public struct CommanderScreenArgs
{
    public int commanderIdToShow;
    public CommandersScreen.ScreenMode mode;
}
