/*
 * Enumerations shared across the state manager: the kind of UI, bit flags for the effects a UI
 * state asks for, the lifecycle stages a UI passes through, priority, log severity and screen
 * anchors. Only UIStates is a flag set; the others hold one value at a time.
 */
using System;
using Belvevik.StateManager.Utils;

namespace Belvevik.StateManager.Client
{
    /// <summary>
    /// POPUP and NOTIFICATION are the types StateManagerUtils.IsNotification counts as
    /// notifications; DIALOG is not one.
    /// </summary>
    public enum UITypes
    {
        HUD,
        PANEL,
        POPUP,
        DIALOG,
        NOTIFICATION,
        EXCLUSIVE_PANEL,
    }

    /// <summary>
    /// Values combine with bitwise OR and are tested with a mask or HasFlag, e.g. DARK_BG |
    /// LOCK_CAMERA is 131072 + 4 = 131076.
    /// </summary>
    [FlagsAttribute]
    public enum UIStates
    {
        // NOTE: Bit flags should be enumerated as powers of 2. Multiple enums should be used to describe multiple possible states of a UI component

        SHOW_OBJECTIVES = 1 << 0,
        HIDE_OBJECTIVES = 1 << 1,

        LOCK_CAMERA = 1 << 2,
        UNLOCK_CAMERA = 1 << 3,

        // HUD/PANEL active flag
        ACTIVATE_HUD = 1 << 4,
        DEACTIVATE_HUD = 1 << 5,

        // POPUP/DIALOG active flag
        ACTIVATE = 1 << 6, 
        DEACTIVATE = 1 << 7, 

        SHOW_DISTRICT_UI = 1 << 8,
        HIDE_DISTRICT_UI = 1 << 9,

        /// <summary>
        /// Most flags come as on/off pairs, but TUTORIAL_INIT stands alone and the pending-queue
        /// and background groups offer several choices each.
        /// </summary>
        TUTORIAL_INIT = 1 << 10,

        ACTIVATE_CAMERA = 1 << 11,
        DEACTIVATE_CAMERA = 1 << 12,

        SHOW_BUILD_PENDING_QUEUE = 1 << 13,
        SHOW_RECRUIT_PENDING_QUEUE = 1 << 14,
        SHOW_EQUIPMENT_PENDING_QUEUE = 1 << 15,
        HIDE_PENDING_QUEUE = 1 << 16,

        DARK_BG = 1 << 17,
        PAPER_BG = 1 << 18,
        DISABLE_BG = 1 << 19,

        COMMANDER_BAR_ON = 1 << 20,
        COMMANDER_BAR_OFF = 1 << 21,

        GOTO_MAP_PANEL_ON = 1 << 22,
        GOTO_MAP_PANEL_OFF = 1 << 23,

        SHIELD_ON = 1 << 24,
        /// <summary>
        /// The highest bit used is 25 of the int backing type, so bits 26 to 30 remain free before
        /// the sign bit.
        /// </summary>
        SHIELD_OFF = 1 << 25,

    };

    public enum UIStageTypes
    {
        STACK_SHOW,
        STACK_HIDE,
        TUTORIAL_HIGHLIGHTED,
        SHOW,
        HIDE,
        CREATE,
        DESTROY,
        PUSHING_ONTO_STACK,
        POPPING_FROM_STACK,
        LOST_TOP_STACK,
        REGAINED_TOP_STACK,
        ADDED_TO_NOTIFICATION_QUEUE,
        TAKEN_OFF_NOTIFICATION_QUEUE,
        SHOW_COMPLETED,
        HIDE_COMPLETED,
    };

    /// <summary>
    /// Implicit values are LOW 0, MEDIUM 1 and HIGH 2, so numeric comparison follows the declared
    /// order.
    /// </summary>
    public enum UIPriority
    {
        LOW,
        MEDIUM,
        HIGH,
    }

    /// <summary>
    /// Values run from DEBUG 0 up to FATAL 4, so a severity threshold can compare them directly.
    /// </summary>
    public enum SMLogLevel
    {
        DEBUG,
        INFO,
        WARN,
        ERROR,
        FATAL
    }

    public enum SceneAnchor
    {
        CENTER,        
        BOTTOM_LEFT,
        BOTTOM_CENTER,
        BOTTOM_RIGHT,
        RIGHT,
        TOP_RIGHT,
        TOP_CENTER,
        TOP_LEFT,
        LEFT,
    };
}
