/// <summary>
/// Holds a tab's id and label, plus extra arguments of any type.
/// </summary>
public struct DigitTabData
{
    public string id;
    public string label;
    public object[] args;
}
