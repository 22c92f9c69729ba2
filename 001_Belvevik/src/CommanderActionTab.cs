/*
 * Builds and shows a row of action buttons for the commander in one roster slot.
 * CommanderWasSelected shows the tab only when the selected commander's slot matches Index, and
 * first calls SetCommanderData to update it. SetCommanderData rebuilds the row only on first use,
 * on a commander state change, or when forced. Each click goes through ActionButonPressed to
 * ActionCallback with the button's action, Index and the stored commander id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;

public class CommanderActionTab : MonoBehaviour {

	[SerializeField]
	private GameObject _centeredBackground;

	[SerializeField]
	private DigitWidgetContainer _row;

	[SerializeField]
	private GameObject _holder;

	public delegate void CommanderActionDelegate(CommanderActionButton.CommanderActions action, int rosterIndex, int commanderId);

	public CommanderActionDelegate ActionCallback;

	public int Index{ get; set; }

	public bool DefenseScreenOpen{ get; set; }

	/// <summary>
	/// State the row was last built for; a new state triggers a rebuild.
	/// </summary>
	private CommanderState _lastState;

	private int _commanderId;
	/// <summary>
	/// Forces the first build, since _lastState starts at its default value and could already
	/// match.
	/// </summary>
	private bool _firstSet = true;

	public void StatusButtonClicked( GameObject statusButton ) {
	}

	private void ActionButonPressed( GameObject actionButton ) {
		if( ActionCallback != null ) {
			CommanderActionButton button = actionButton.GetComponent<CommanderActionButton>();
			// The id comes from the latest SetCommanderData call, even if that call kept the old
			// buttons.
			ActionCallback( button.GetAction(), Index, _commanderId );
		}
	}

	public void Show(){
		_holder.SetActive(true);
		_row.ForceReposition(false);
	}

	public void Hide(){
		_holder.SetActive(false);
	}

	public void CommanderWasSelected(CommanderData data){
		// Only show if it's for our commander
		if (data != null && data.RosterSlot.Index == Index) {
			SetCommanderData (data);
			Show ();
		} else {
			Hide ();
		}
	}

	private void AddDivider( List<GameObject> rowItems ) {
		int dividerHeight = 40;
		int dividerWidth = 2;

		Divider divider = Utilities.InstantiatePrefab ("DividerWidget").GetComponent<Divider>();
		// Dividers use the same atlas as the background sprite.
		divider.SpriteAtlas = _centeredBackground.GetComponent<UISprite> ().atlas;

		divider.SpriteColor = new Color(1f, 1f, 1f, .35f);
		divider.SizePixelSize ((int)dividerWidth, (int)dividerHeight, true, -10, Divider.FivePointPivot.Top);
		divider.Image.transform.localPosition = new Vector3 (0, -10);
		rowItems.Add (divider.gameObject);
	}

	public void SetCommanderData( CommanderData data, bool forceUpdate = false ) {
		// The id is stored before the change check. A change to DefenseScreenOpen alone does not
		// rebuild the row; the caller must pass forceUpdate.
		_commanderId = data.Id;
		if( forceUpdate || _firstSet || data.Commander.State != _lastState ) {
			_firstSet = false;
			_lastState = data.Commander.State;

			// Destroy old widgets
			_row.ClearWidgets( true );

			int pixelWidth = 0;
			List<GameObject> rowItems = new List<GameObject>();
			GameObject buttonObject;
			CommanderActionButton actionButton;

			// First button - Go to Commanders Screen
			buttonObject = Utilities.InstantiatePrefab("CommanderActionButton");
			actionButton = buttonObject.GetComponent<CommanderActionButton>();
			actionButton.Setup(CommanderActionButton.CommanderActions.ShowInCommandersScreen);
			actionButton.Listener.onClick += this.ActionButonPressed;
			rowItems.Add (buttonObject);
			// Each button adds 78 pixels of width; dividers add none.
			pixelWidth += 78;

			if( data.Commander.State == CommanderState.DEFENDING ) {
				// Divider
				AddDivider (rowItems);

				// Second button - Go to castle
				buttonObject = Utilities.InstantiatePrefab ("CommanderActionButton");
				actionButton = buttonObject.GetComponent<CommanderActionButton> ();
				// DefenseScreenOpen is read only at rebuild time and picks between the two defence
				// actions.
				actionButton.Setup (this.DefenseScreenOpen ? CommanderActionButton.CommanderActions.RemoveFromDefenses : CommanderActionButton.CommanderActions.ShowDefencesScreen );
				actionButton.Listener.onClick += this.ActionButonPressed;
				rowItems.Add (buttonObject);
				pixelWidth += 78;
			}

			// For example, ATTACKING yields Show, View on Map and Recall, so three buttons and 234
			// pixels. IDLE or TRAVELLING yields two buttons. States outside every list get only
			// the first button.
			if( data.Commander.State == CommanderState.RETURNING || data.Commander.State == CommanderState.ATTACKING || data.Commander.State == CommanderState.HOLDING || data.Commander.State == CommanderState.TRAVELLING || data.Commander.State == CommanderState.IDLE ) {
				// Divider
				AddDivider (rowItems);

				// Third button - View on Map
				buttonObject = Utilities.InstantiatePrefab ("CommanderActionButton");
				actionButton = buttonObject.GetComponent<CommanderActionButton> ();
				actionButton.Setup (CommanderActionButton.CommanderActions.ViewOnMap );
				actionButton.Listener.onClick += this.ActionButonPressed;
				rowItems.Add (buttonObject);
				pixelWidth += 78;
			}

			if( data.Commander.State == CommanderState.ATTACKING || data.Commander.State == CommanderState.RETURNING || data.Commander.State == CommanderState.HOLDING ) {
				// Divider
				AddDivider (rowItems);

				// Fourth button - Recall
				buttonObject = Utilities.InstantiatePrefab ("CommanderActionButton");
				actionButton = buttonObject.GetComponent<CommanderActionButton> ();
				actionButton.Setup (CommanderActionButton.CommanderActions.Recall );
				actionButton.Listener.onClick += this.ActionButonPressed;
				rowItems.Add (buttonObject);
				pixelWidth += 78;
			}

			// Offset the parent position based on how many items
			_row.transform.localPosition = new Vector3( -39f + ( pixelWidth - 78 ) * -0.5f, _row.transform.localPosition.y, 1f );

			// The background width matches the buttons' total width, for example 78 for a single
			// button.
			_centeredBackground.GetComponent<UISprite>().width = (int)Mathf.RoundToInt( (float)pixelWidth );

			_row.AddWidgetsInOrder (rowItems, true);

			// Update the widget to position everything correctly
			_row.ForceReposition(false);
		}

	}

}
