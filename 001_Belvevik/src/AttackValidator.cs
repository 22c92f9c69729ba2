/// <summary>
/// Callback type that takes an integer level and returns a yes-or-no answer.
/// </summary>
public delegate bool AttackValidator(int level);
