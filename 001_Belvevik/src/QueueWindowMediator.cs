/*
 * Sits between QueueWindow and the settlement service. The constructor loads queue data and
 * subscribes to server events. Events that change structure call RestructureUI, which reloads the
 * data and has the window re-lay its slots. Events that change progress also push fresh row data
 * and clear row buttons. PeriodicUpdate turns each queue into one BuildSlotRowData per unlocked
 * slot and sends them to the window by type and slot index. The window's button clicks come back
 * here as unlock, speedup and collect requests to the service.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.UI.Queues;
using Belvevik.Shared.Utility.Locale;
using Belvevik.RoboPuppy;
using Belvevik.Shared.Utility;

public class QueueWindowMediator : BaseMediator 
{
	private QueueWindow _ui;
	private QueueData _queueData;
	/// <summary>
	/// These counts start at 1 but are replaced from the queue data in the constructor, and again
	/// on every restructure and periodic update.
	/// </summary>
	private int _builderSlots = 1;
	private int _recruiterSlots = 1;
    private int _researcherSlots = 1;

    public QueueWindowMediator(QueueWindow ui)
    {
        _ui = ui;
        _queueData = this.SettlementService.GetQueueData();
        // Handlers are registered before the counts are copied, but within this constructor no
        // event can come in between the two steps.
        RegisterEvents();

        _builderSlots = _queueData.NumBuilders;
        _recruiterSlots = _queueData.NumRecruiters;
        _researcherSlots = _queueData.NumResearchers;
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        // Two events rebuild structure only: this one and the slot-unlock event below. The other
        // six handlers also refresh row contents.
        AddContextHandler("SYNC_RESPONSE", RestructureUI);

        AddContextHandler("s_upg", UpdateNow);
        AddContextHandler("c_upg", UpdateNow);

        AddContextHandler("s_w_rec", UpdateNow);
        AddContextHandler("c_wor", UpdateNow);

        AddContextHandler("s_t_rec", UpdateNow);
        AddContextHandler("c_tro", UpdateNow);

        AddContextHandler("unl_q_slot_r", RestructureUI);
    }

    public void RestructureUI(Belvevik.RoboPuppy.Event evt)
    {
        // The data is reloaded first, so the counts and SlotAdded both see the current slot
        // numbers.
        ModelUpdated();
        _builderSlots = _queueData.NumBuilders;
        _recruiterSlots = _queueData.NumRecruiters;
        _researcherSlots = _queueData.NumResearchers;

        _ui.SlotAdded();
    }

    private void UpdateNow(Belvevik.RoboPuppy.Event evt)
    {
        // Restructure comes first, then PeriodicUpdate fills rows for the new layout, and then
        // buttons are cleared on every unlocked slot.
        RestructureUI( evt );
        PeriodicUpdate();
        // BuildQueue returns one entry per unlocked slot, so these loops reach every unlocked row
        // of each type, including idle ones.
        List<BuildSlotRowData>[] newQueueToAdd = new List<BuildSlotRowData>[3];
		newQueueToAdd[0] = BuildQueue(_queueData.BuilderQueue, _queueData.NumBuilders, "TRINITY_{0}_{1}", BuildColumnType.BUILD);
		newQueueToAdd[1] = BuildQueue(_queueData.RecruiterQueue, _queueData.NumRecruiters, "unit_TRINITY_UNIT_short_{0}", BuildColumnType.RECRUIT);
        newQueueToAdd[2] = BuildQueue(_queueData.ResearcherQueue, _queueData.NumResearchers, "eq_{0}_title", BuildColumnType.RESEARCH);
        
		for (int i = 0; i < newQueueToAdd.Length; i ++)
		{
		    for (int j = 0; j < newQueueToAdd[i].Count; j ++)
		    {
		        _ui.ClearButtonsOnComplete(i, j);
		    }
		}
    }

    private string CreateLocalisableBuilding(string upgradeID, string districtId)
    {
        return L10NUtils.Localize(string.Format("{0}_{1}_{2}", this.SettlementService.GetRaceId(), districtId, upgradeID));
    }

    protected override void ModelUpdated()
    {
        _queueData = this.SettlementService.GetQueueData();		
	}

    /// <summary>
    /// Builds the three lists in BuildType order (0 build, 1 recruit, 2 research), which the window
    /// uses as typeIndex.
    /// </summary>
    public override void PeriodicUpdate()
    {
        List<BuildSlotRowData>[] newQueueToAdd = new List<BuildSlotRowData>[3];
		newQueueToAdd[0] = BuildQueue(_queueData.BuilderQueue, _queueData.NumBuilders, "TRINITY_{0}_{1}", BuildColumnType.BUILD);
		newQueueToAdd[1] = BuildQueue(_queueData.RecruiterQueue, _queueData.NumRecruiters, "unit_TRINITY_UNIT_short_{0}", BuildColumnType.RECRUIT);
        newQueueToAdd[2] = BuildQueue(_queueData.ResearcherQueue, _queueData.NumResearchers, "eq_{0}_title", BuildColumnType.RESEARCH);
        _builderSlots = _queueData.NumBuilders;
        _recruiterSlots = _queueData.NumRecruiters;
        _researcherSlots = _queueData.NumResearchers;

		for (int i = 0; i < newQueueToAdd.Length; i ++)
		{
		    for (int j = 0; j < newQueueToAdd[i].Count; j ++)
		    {
		        _ui.SetSlotData(i, j, newQueueToAdd[i][j]);
		    }
		}
	}

    public int GetSlotsOfType(QueueWindow.BuildType type)
    {
        switch(type){
            case QueueWindow.BuildType.BUILD:
                return _builderSlots;

            case QueueWindow.BuildType.RECRUIT:
                return _recruiterSlots;

            case QueueWindow.BuildType.RESEARCH:
                return _researcherSlots;
        }
        return 0;
    }

    /// <summary>
    /// Always returns exactly max entries. Items past max are ignored, and slots past the end of
    /// items become IDLE with the other fields left at their defaults.
    /// </summary>
    private List<BuildSlotRowData> BuildQueue(List<QueueItem> items, int max, string textKey, BuildColumnType type)
    {
        List<BuildSlotRowData> toReturn = new List<BuildSlotRowData>();

        for (int i = 0; i < max; i++)
        {
            BuildSlotRowData newSlotData = new BuildSlotRowData();
            if (i < items.Count)
            {
                QueueItem model = items[i];
                newSlotData.type = type;
                // Entries that have a string identifier are formatted with DistrictId and that
                // identifier. Other entries use ItemId alone, and string.Format ignores any extra
                // placeholder.
                if(model.StringIdentifier != null)
                {
                    newSlotData.title = L10NUtils.Localize(string.Format(textKey, model.DistrictId, model.StringIdentifier));
                }
                else
                {
                    newSlotData.title = L10NUtils.Localize(string.Format(textKey, model.ItemId));
                    if(model.ItemCount > 1){
                        // An item count of 3 adds " (3)" to the title; a count of 1 adds nothing.
                        newSlotData.title += string.Format(" ({0})", model.ItemCount);
                    }
                }
                newSlotData.progress = model.Progress;
                newSlotData.timeRemainingMillis = model.TimeRemaining;
                // Zero remaining time means the item is ready to collect; any other value,
                // negative included, counts as in progress.
                if(newSlotData.timeRemainingMillis == 0){
                    newSlotData.state = SlotRowState.TO_COLLECT;
                }else{
                    newSlotData.state = SlotRowState.IN_PROGRESS;
                }
                newSlotData.speedupCost = model.GoldCompletionCost;
                newSlotData.id = model.TaskId;
            }
            else
            {
                newSlotData.state = SlotRowState.IDLE;
            }

            toReturn.Add(newSlotData);
        }

        return toReturn;
    }

    public bool CanAddSlot(QueueWindow.BuildType type)
    {
        switch (type)
        {
            case QueueWindow.BuildType.BUILD:
                return _queueData.CanAddBuilders;
            case QueueWindow.BuildType.RECRUIT:
                return _queueData.CanAddRecruiters;
            case QueueWindow.BuildType.RESEARCH:
                return _queueData.CanAddResearchers;
        }
        return false;
    }

    public int GetSlotCost(QueueWindow.BuildType type)
    {
        switch (type)
        {
            case QueueWindow.BuildType.BUILD:
                return _queueData.GetNextBuilderCost();
            case QueueWindow.BuildType.RECRUIT:
                return _queueData.GetNextRecruiterCost();
            case QueueWindow.BuildType.RESEARCH:
                return _queueData.GetNextResearcherCost();
        }
        return 0;
    }

    /// <summary>
    /// Only sends the unlock request; the window is updated later, when the unlock event comes back
    /// and triggers RestructureUI.
    /// </summary>
    public void AddQueueRow(QueueWindow.BuildType type)
    {
        switch (type)
        {
            case QueueWindow.BuildType.BUILD:
                this.SettlementService.UnlockQueueSlot(QueueData.QueueType.BUILDER);
                break;
            case QueueWindow.BuildType.RECRUIT:
                this.SettlementService.UnlockQueueSlot(QueueData.QueueType.RECRUITER);
                break;
            case QueueWindow.BuildType.RESEARCH:
                this.SettlementService.UnlockQueueSlot(QueueData.QueueType.RESEARCHER);
                break;
        }
    }

	public void SpeedupButtonClicked(int taskId, int currentSpeedupCost, QueueWindow.BuildType type){
		// A balance equal to the cost is enough. A lower balance shows an alert and sends no
		// request.
		if (this.SettlementService.GetCurrentResources().PremiumCurrency >= currentSpeedupCost){
            this.SettlementService.SpeedupQueueItem(GetQueueType(type), taskId);
		}
        else
        {
            Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("get_gold_title"), L10NUtils.Localize("get_gold_body"));
        }
		
	}

    private QueueData.QueueType GetQueueType(QueueWindow.BuildType type)
    {
        switch (type)
        {
            case QueueWindow.BuildType.BUILD:
                return QueueData.QueueType.BUILDER;
            case QueueWindow.BuildType.RECRUIT:
                return QueueData.QueueType.RECRUITER;
            case QueueWindow.BuildType.RESEARCH:
                return QueueData.QueueType.RESEARCHER;
            default:
                // Any value other than the three known ones throws, so speedup and collect cannot
                // send an invalid queue type.
                throw new ArgumentException("Unknown build type!");
        }
    }

	public void CollectButtonClicked(int taskId, QueueWindow.BuildType type){

        this.SettlementService.CollectTaskItem(GetQueueType(type), taskId);
	}
}
