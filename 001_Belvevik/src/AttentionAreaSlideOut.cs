/// <summary>
/// Panel that slides in to draw the eye to a message (a form's error) and slides out again.
/// </summary>
public class AttentionAreaSlideOut : PopoutPanel
{
}
