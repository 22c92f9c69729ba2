using System;

/// <summary>
/// Tutorial handler on a number input: its value is the number the player has entered.
/// </summary>
public class TutorialStateHandlerNumberInput : BaseTutorialStateHandler
{
	public override IComparable Value
	{
		get { return transform.parent.GetComponent<NumberInput>().CurrentValue; }
		set { }
	}
}
