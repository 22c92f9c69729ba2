/*
 * Shows a localized download-error dialog for the error events Startup raises, and hides it again
 * when Startup signals a reset. The first error other than offline latches _exisitngError, so
 * later errors cannot replace the message until ResetErrorUI clears it. Reload restarts the
 * current scene.
 */
using UnityEngine;

using Belvevik.Kotr.Events;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.Services;

public class StartupErrorMsgSwitch : MonoBehaviour
{

	public GameObject MsgDialogGO;
	public UILabel errorMessage;

	/// <summary>
	/// Latch that Startup's reset event clears and the first error other than offline sets.
	/// </summary>
	bool _exisitngError;


   	public void Awake()
	{  
       
        // Subscribed in Awake and removed in OnDestroy, so no event reaches a destroyed dialog.
        Startup.OnDownloadErrorInfo += OnSomeDownloadIssue; //Listen for some issue

		Startup.OnResetErrorInfo += ResetErrorUI;
	}


	private void OnDestroy()
	{
		Startup.OnDownloadErrorInfo -= OnSomeDownloadIssue;

		Startup.OnResetErrorInfo -= ResetErrorUI;
        
	}
	
	public void OnSomeDownloadIssue(Startup.DownloadIssueType issue)
	{
		if (_exisitngError == false)
		{
			switch(issue)
			{
				// Offline only hides the dialog and leaves the latch unset, so a later error can
				// still be shown.
				case (Startup.DownloadIssueType.offline):
				{
					MsgDialogGO.SetActive(false);
					break;
				}

				default:
				{
					_exisitngError = true;
					// The key comes from the enum name; an issue named X looks up
					// "download_error_X".
					string key = "download_error_"+issue.ToString();
					MsgDialogGO.SetActive(true);
					errorMessage.text = L10NUtils.Localize(key);
					
					break;
				}

			}
		}

	}

	private void ResetErrorUI()
	{
		_exisitngError = false;
		MsgDialogGO.SetActive(false);
	}

	public void Reload()
	{
        Logger.LogUi(LogLevel.DEBUG, "Reload");

		ClientSingleton.Instance.TransitionManager.ReloadCurrentScene();
	}



}
