/*
 * Tracks one district's row of worker slots and derives its counts from the slots' display states
 * rather than storing them separately. Slots are gathered lazily from the slot holder's children.
 * GetWorkerInfo scans them to find how many are filled and how many are open. AddWorker and
 * RemoveWorker refresh those counts before filling the next slot or emptying the last filled one.
 */
using Belvevik.Kotr.Model;
using System.Collections.Generic;
using UnityEngine;


public class WorkerSlots : MonoBehaviour
{
    public GameObject _slotHolder;
    public string _districtID;
    public UITexture _hoverTexture;

    private int _workerCount;
    private int _openSlotCount;

    private List<WorkerTeamSlot> _slots = new List<WorkerTeamSlot>(10);

    public List<WorkerTeamSlot> GetSlots()
    {
        // Caches the child slots on first use. GetWorkerInfo then needs at least one slot, because
        // it reads the last one.
        if (_slots.Count == 0)
        {
            foreach (var thing in _slotHolder.GetComponentsInChildren<WorkerTeamSlot>())
            {
                _slots.Add(thing);
            }
        }

        return _slots;
    }

    public void GetWorkerInfo()
    {
        if (_slots.Count == 0)
        {
            foreach (var thing in _slotHolder.GetComponentsInChildren<WorkerTeamSlot>())
            {
                _slots.Add(thing);
            }
        }

        var foundThing = false;
        var foundLocked = false;
        _workerCount = 0;
        _openSlotCount = 0;

        // The worker count is the index of the first slot without a worker, and the open count is
        // the index of the first Locked slot. For example, HasWorker, HasWorker, Empty, Locked
        // gives 2 workers and 3 open.
        for (var i = 0; i < _slots.Count; i++)
        {
            var slot = _slots[i];

            if (!foundThing && slot.GetState() != WorkerTeamSlot.SlotState.HasWorker)
            {
                _workerCount = i;
                foundThing = true;
            }

            if (!foundLocked && slot.GetState() == WorkerTeamSlot.SlotState.Locked)
            {
                _openSlotCount = i;
                foundLocked = true;
            }
        }

        // If no slot stops the scan, the count would stay 0, so a last slot that is Empty or
        // HasWorker sets its count to the full length.
        if (_slots[_slots.Count - 1].GetState() == WorkerTeamSlot.SlotState.Empty)
        {
            _openSlotCount = _slots.Count;
        }

        if (_slots[_slots.Count - 1].GetState() == WorkerTeamSlot.SlotState.HasWorker)
        {
            _workerCount = _slots.Count;
        }
    }

    public int GetWorkerCount()
    {
        return _workerCount;
    }

    public bool AddWorker()
    {
        GetWorkerInfo();

        // Fills the first slot past the workers only while the worker count is below the open
        // count.
        if (_workerCount < _openSlotCount)
        {
            _slots[_workerCount].SetSlotState(WorkerTeamSlot.SlotState.HasWorker);
            return true;
        }
        return false;
    }

    public bool RemoveWorker()
    {
        GetWorkerInfo();

        // Empties the last filled slot, so workers always stay packed from index 0.
        if (_workerCount > 0)
        {
            _slots[_workerCount - 1].SetSlotState(WorkerTeamSlot.SlotState.Empty);
            _workerCount--;
            return true;
        }
        return false;
    }
}
