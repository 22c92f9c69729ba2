/*
 * Shows one worker slot in one of four states by switching its lock, background and worker
 * sprites. The state field is public and is reapplied every frame in Update, so a value set from
 * outside or in the inspector takes visual effect on the next frame.
 */
using UnityEngine;

public class WorkerTeamSlot : MonoBehaviour
{
    [System.Serializable]
    public enum SlotState
    {
        Unavailable,
        Empty,
        Locked,
        HasWorker
    }

    public UISprite _lockIcon;
    public UISprite _bgIcon;
    public UISprite _workerIcon;

    /// <summary>
    /// A new slot shows a worker until its owner sets another state.
    /// </summary>
    public SlotState _state = SlotState.HasWorker;

    public SlotState GetState()
    {
        return _state;
    }


    void Update()
    {
        SetSlotState(_state);
    }


    public void SetSlotState(SlotState state)
    {
        _state = state;
        // Background alpha ranks the states: 0.2 for Unavailable, 0.75 for Empty and full for
        // HasWorker or Locked. Only Locked shows the lock icon and only HasWorker shows the worker
        // icon.
        switch (_state)
        {
            case SlotState.Unavailable:
                _lockIcon.enabled = false;
                _workerIcon.enabled = false;
                _bgIcon.enabled = true;
                _bgIcon.alpha = 0.2f;
                break;
            case SlotState.Empty:
                _lockIcon.enabled = false;
                _workerIcon.enabled = false;
                _bgIcon.enabled = true;
                _bgIcon.alpha = 0.75f;
                break;
            case SlotState.HasWorker:
                _lockIcon.enabled = false;
                _workerIcon.enabled = true;
                _bgIcon.alpha = 1f;
                _bgIcon.enabled = true;
                _bgIcon.alpha = 1f;
                break;
            case SlotState.Locked:
                _lockIcon.enabled = true;
                _lockIcon.alpha = 1f;
                _workerIcon.enabled = false;
                _bgIcon.enabled = true;
                _bgIcon.alpha = 1f;
                break;
        }
    }
}
