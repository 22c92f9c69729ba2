using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.View.Mediators;

/// <summary>
/// Sends ChangeNameButton's rename request and tells the button when the rename succeeded; the
/// result alert itself is shown by SettingsPanelMediator.
/// </summary>
public class ChangeNameButtonMediator : BaseMediator
{
	private ChangeNameButton _ui;

	public ChangeNameButtonMediator(ChangeNameButton ui)
	{
		_ui = ui;
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		AddContextHandler(EventTypes.CHANGE_NAME_RESPONSE, NameChanged);
	}

	public void RequestNameChange(string newName)
	{
		AccountsService.ChangeName(newName);
	}

	private void NameChanged(Belvevik.RoboPuppy.Event evt)
	{
		if (!((ChangeNameResponse)evt).Error)
		{
			_ui.SuccessfulNameChange();
		}
	}
}
