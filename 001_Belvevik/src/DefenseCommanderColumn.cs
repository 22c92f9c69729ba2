/*
 * Builds a column of commander visuals, a divider and army points inside a DigitWidgetColumn
 * container, and fades the whole column in or out through one tween group. Awake gives each piece
 * its own TweenAlpha copied from the column's, so all of them play with that group. Visible starts
 * the fade, and OnTweenComplete deactivates the column unless its panel ended fully opaque.
 * SetCommanderData records the commander id that the click callback later reports.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using UnityEngine;


/// <summary>
/// Widget is comprised of single commander and army info
/// </summary>
public class DefenseCommanderColumn : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// The getter reads activeSelf, so after a fade-out it turns false only once OnTweenComplete
    /// has run.
    /// </summary>
    public bool Visible
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            _tweenGroup.Play(value);
        }
    }
    #endregion

    #region Vars - Serializable
    [SerializeField] private UIEventListener _eventListener;
    [SerializeField] private TweenGroup _tweenGroup;
    #endregion

    #region Vars - Private

    private DigitWidgetContainer _container;

    private CommanderVisuals _commanderVisuals;

    private ArmyPoints _armyPoints;
        
    private OnViewClick _onViewClick;

    //current commander id
    private Int32 _commanderId = -5;

    #endregion

    #region Methods

    private void Awake()
    {
        List<GameObject> objects = new List<GameObject>();

        // Removing before adding keeps the completion handler from being attached twice.
        _tweenGroup.onFinished -= OnTweenComplete;
        _tweenGroup.onFinished += OnTweenComplete;

        _commanderVisuals = Utilities.InstantiatePrefab("CommanderVisuals").GetComponent<CommanderVisuals>();
        _commanderVisuals.Init();

        //remove alpha calculation from main mono as these use only an alpha tween group
        SetupAlpha(_commanderVisuals.gameObject);
        // The image and stats fade over 0.1 instead of the column's own duration.
        SetupAlpha(_commanderVisuals.GetCommanderImageObject(), 0.1f);

        SetupAlpha(_commanderVisuals.GetCommanderStatsObject(), 0.1f);

        objects.Add(_commanderVisuals.gameObject);

        Divider divider = Utilities.InstantiatePrefab("DividerWidget").GetComponent<Divider>();
        divider.SizePixelSize(190, 2, false, 190);

        SetupAlpha(divider.gameObject);

        objects.Add(divider.gameObject);

        _armyPoints = Utilities.InstantiatePrefab("ArmyPoints").GetComponent<ArmyPoints>();

        SetupAlpha(_armyPoints.gameObject);

        objects.Add(_armyPoints.gameObject);

        _eventListener.onClick += ViewArmyClick;

        // The container is parented to this column at z of -1 and lays the three pieces out in the
        // order they were added.
        _container = Utilities.InstantiatePrefab("DigitWidgetColumn").GetComponent<DigitWidgetContainer>();
        _container.transform.parent = transform;
        _container.transform.localScale = Vector3.one;
        _container.transform.localPosition = new Vector3(0, 0, -1);

        _container.AddWidgetsInOrder(objects);

        _container.name = "CommanderColumn";
    }

    private void OnTweenComplete(MonoBehaviour group)
    {
        // The column stays active only when the fade ended at full alpha, so a finished fade-out
        // hides it.
        gameObject.SetActive(Mathf.Approximately(GetComponent<UIPanel>().alpha, 1.0f));
    }

    /// <summary>
    /// Requires a TweenAlpha on this GameObject. A duration of zero or less keeps the parent's
    /// duration, and copying the tween group lets the child play along with it.
    /// </summary>
    private void SetupAlpha(GameObject go, float duration = -1.0f)
    {
        TweenAlpha parentAlpha = GetComponent<TweenAlpha>();

        TweenAlpha childAlpha = go.AddComponent<TweenAlpha>();
        childAlpha.method = parentAlpha.method;
        childAlpha.duration = duration > 0.0f ? duration : parentAlpha.duration;
        childAlpha.tweenGroup = parentAlpha.tweenGroup;
        childAlpha.from = parentAlpha.from;
        childAlpha.to = parentAlpha.to;
        childAlpha.enabled = (parentAlpha.enabled);
    }

    private void ViewArmyClick(GameObject go)
    {
        if (_onViewClick != null)
        {
            // Reports the id from the last SetCommanderData call, or the initial -5 if none has
            // been made.
            _onViewClick(_commanderId);
        }
    }
    #endregion

    #region Delegates - OnViewClick

    public delegate void OnViewClick(Int32 commanderId);

    #endregion

    #region SubscribeToViewClick
    /// <summary>
    /// Removing before adding stops the same callback from being registered twice.
    /// </summary>
    public void SubscribeToViewClick(OnViewClick callback)
    {
        _onViewClick -= callback;
        _onViewClick += callback;
    }
    #endregion

    #region SetCommanderData

    /// <summary>
    /// The commander must not be null, since its Id is read directly.
    /// </summary>
    public void SetCommanderData(CommanderData commander)
    {
        //update our commander id with the new commander id
        _commanderId = commander.Id;

        _commanderVisuals.SetCommanderData(commander);
    }

    #endregion
}
