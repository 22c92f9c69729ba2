/// <summary>
/// An event handed to a DataEventHandlerFunction: data is what the dispatcher sent with it.
/// </summary>
public class CEvent
{
	public object data;
}
