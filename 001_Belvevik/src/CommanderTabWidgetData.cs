/*
 * Wraps one commander's data as the payload for a tab widget.
 */
using Belvevik.Kotr.Model;

public struct CommanderTabWidgetData
{
    public CommanderData commanderData;
}
