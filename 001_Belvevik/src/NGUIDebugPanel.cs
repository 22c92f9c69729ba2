/*
 * Shows stored log messages in a popout panel, filtered by a level and a context chosen from two
 * popup lists. Start fills the popups from the first five LogLevel and four LogContextType values.
 * Each change event then rebuilds the label text from KotrContext.Instance.Logs.
 */
using UnityEngine;

using Belvevik.Kotr.Context;

using Belvevik.Lumberjack;

public class NGUIDebugPanel : PopoutPanel {
	
	public GameObject _holder = null;
		
	public UIPopupList _logLevels = null;
	public UIPopupList _logContexts = null;
	public UILabel _logLabel = null;
	public UIDraggablePanel _scrollingPanel = null;
	
	private bool _refreshNeeded = false;
	private bool _initialised = false;
	
	// Use this for initialization
	void Start () {
		
		for(int i = 0; i < 5; ++i)
		{
			// Item positions must match enum values, since the change handler casts list indexes
			// back to enums.
			_logLevels.items.Add(((LogLevel)i).ToString());
		}
		
		for(int j = 0; j < 4; ++j)
		{
			_logContexts.items.Add(((LogContextType)j).ToString());
		}
		
		_logLevels.selection = LogLevel.FATAL.ToString();
		_logContexts.selection = _logContexts.items[0];
		
		// Change events arriving before the lists are filled are ignored through this flag.
		_initialised = true;
	}
	
	void Update()
	{
		if(_refreshNeeded)
		{
			_scrollingPanel.ResetPosition();
			_scrollingPanel.UpdateScrollbars(true);
			this.gameObject.GetComponent<UIPanel>().Refresh();
			_refreshNeeded = false;
		}
	}
	
	public void MakeVisible(bool visible)
	{
		_holder.SetActive(visible);
	}
	
	public void MakeVisibleToggle()
	{
		_holder.SetActive(!_holder.activeSelf);
	}
	
	protected override void StartRevealing()
	{
	}
	
	protected override void DismissedComplete()
	{
		// Teardown looks the console up by the name "DigitDebugConsole" rather than using this
		// component's own object.
		GameObject go = GameObject.Find("DigitDebugConsole");
		Destroy(go);
	}
	
	public void Appear()
	{
		// Reparents under the object tagged AlertTarget, starting at the dismissed position before
		// the reveal.
		GameObject go = GameObject.FindWithTag("AlertTarget");
		this.transform.parent = go.transform;
		this.transform.localPosition = dismissPosition;
		this.transform.localScale = Vector3.one;
		
		RevealPanel();
		
	}
	
	void OnNGuiEventChange()
	{
		
		
		if(_initialised)
		{
			int selectedLevelIndex =  _logLevels.items.IndexOf(_logLevels.selection);
			LogContextType selectedContextIndex =  (LogContextType)_logContexts.items.IndexOf(_logContexts.selection);
			
			string newText = string.Empty;
			
			// Includes every level up to the selected index, so choosing index 2 lists levels 0, 1
			// and 2, grouped by level.
			for(int level = 0; level <= selectedLevelIndex; ++level)
			{
				LogLevel iterLevel = (LogLevel)level;
				
				foreach(string log in KotrContext.Instance.Logs[selectedContextIndex][iterLevel])
				{
					newText = newText + iterLevel + " | " + log + "\n";
				}
			}
			
			_logLabel.text = newText;
				
		}
	}
	
	void OnNguiBackClick()
	{
		this.DismissPanel();
	}
	
	void OnNguiEventConsoleClick()
	{
		
	}
}
