/*
 * Draws a centered box covering half the screen each GUI pass, with ErrorText laid out 30 pixels
 * below the box's top edge.
 */
using UnityEngine;

public class ErrorReporter : MonoBehaviour
{
	public string ErrorText { get; set; }

	void OnGUI()
	{
		var width = Screen.width;
		var height = Screen.height;

		GUI.Box(new Rect(.25f * width, .25f * height, .5f * width, .5f * height), "Errors");
		GUI.Label(new Rect(.25f * width, .25f * height + 30f, .5f * width, .5f * height - 30f), ErrorText);
	}
}
