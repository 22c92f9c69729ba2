/*
 * Wires two UI buttons to scene loads: the settlement scene, or the world map with a show-home
 * command. In debug configuration both also reload the user's buffs. The IUIManaged methods do
 * nothing.
 */
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using System.Collections.Generic;
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Kotr.Services;

public class SceneSelector : MonoBehaviour, IUIManaged
{
    #region inspector serialized variables
    [SerializeField]
    private UIEventListener _settlementImageButton;

    [SerializeField]
    private UIEventListener _worldMapImageButton;
    #endregion

    #region unity life cycle
    private void Awake()
    {
        // The handlers are attached in Awake, so both serialized listeners must already be
        // assigned in the inspector.
        _settlementImageButton.onClick += LoadSettlement;
        _worldMapImageButton.onClick += LoadWorldMap;
    }
    #endregion

    #region private methods
    private void LoadSettlement( GameObject go )
    {
        ClientSingleton.Instance.TransitionManager.LoadScene("settlement", true);

        if (ClientSingleton.Instance.GameConfig.IsDebug)
        {
            ReloadBuffs();
        }
    }

    private void LoadWorldMap( GameObject go )
    {
        Dictionary<string, object> args = new Dictionary<string, object>();
        // The world map load takes an argument dictionary, and its command entry is set here to
        // the show-home command.
        args["command"] = WorldMapManager.SHOW_HOME_CMD;

        ClientSingleton.Instance.TransitionManager.LoadSceneWithArgs("worldmap", false, args, true);

        if (ClientSingleton.Instance.GameConfig.IsDebug)
        {
            ReloadBuffs();
        }
    }
    private void ReloadBuffs()
    {
        #region reload buffs
        // The cast assumes that the service registered under BUFF_SERVICE is a BuffService.
        BuffService buffService = (BuffService)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.BUFF_SERVICE);
        buffService.LoadUserBuffs();
        #endregion
    }
    #endregion

    #region IUIManaged implementation
    public void InitUI(object[] args)
    {
    }
    public void ShowUI( OnAnimationCompleted callback )
    {
    }
    public void HideUI( OnAnimationCompleted callback )
    {
    }
    #endregion
}
