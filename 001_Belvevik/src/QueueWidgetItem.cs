/*
 * Shows one queue's item count inside a bubble and a short message panel that goes away after a
 * timeout. The Text setter chooses between the normal and green bubbles using ShowComplete, so
 * that flag has to be set first. ShowQueueMessageHolder schedules HideQueueMessageHolder through
 * Unity's Invoke, and HideQueueMessageHolder cancels that schedule if it is still pending.
 */
using System;
using UnityEngine;
using Belvevik.Lumberjack;

public class QueueWidgetItem : MonoBehaviour 
{
	[SerializeField]
	private UILabel _count;
	
    [SerializeField]
    private UISprite _bubbleBG;

    [SerializeField]
    private UISprite _bubbleBGGreen;
	
    [SerializeField]
    private QueueMessageHolder _queueMessageHolder;
    
    /// <summary>
    /// Read only inside the Text setter, so changing it has no visible effect until Text is set
    /// again.
    /// </summary>
    public bool ShowComplete;
    
    private const float queueTimeOut = 1.5f;
    
	/// <summary>
	/// Write-only. For example, 5 with ShowComplete false shows "5" on the normal bubble, 5 with
	/// ShowComplete true shows it on the green bubble, and 0 or a negative value clears the text
	/// and hides both bubbles.
	/// </summary>
	public int Text{
		set {
            if(value > 0){
            	_count.text = string.Empty + value;
				_bubbleBG.enabled = !(ShowComplete);
				_bubbleBGGreen.enabled = ShowComplete;
            }else{
				_count.text = string.Empty;
                _bubbleBG.enabled = false;
			    _bubbleBGGreen.enabled = false;				
			}
           
		}
	} 
	
    public void ShowQueueMessageHolder(bool oneLine, string text)
    {
        _queueMessageHolder.gameObject.SetActive(true);
		_queueMessageHolder.Show(oneLine, text);
        // The name string has to match the method name exactly, because Invoke looks the method up
        // by name.
        Invoke("HideQueueMessageHolder", queueTimeOut);
    }
    
    public void HideQueueMessageHolder()
    {
		try
            {
                // Cancelling any pending timed hide means an early direct call is not followed
                // later by a second, scheduled hide.
                if (IsInvoking("HideQueueMessageHolder"))
                {
                    CancelInvoke("HideQueueMessageHolder");
                }
            }
            catch (Exception e)
            {
                // A failed cancel is only logged, and the panel is still deactivated on the next
                // line.
                Logger.LogUi(LogLevel.ERROR, String.Format("Exception occurred from CancelInvoke HideQueueMessageHolder (msg: {0})", e.Message));
            }
        _queueMessageHolder.gameObject.SetActive(false);
    }
}
