/*
 * Keeps the state behind one moving path marker on the world map. The marker has a kind, its
 * progress and remaining travel time, and whichever source object that kind comes from: a
 * commander, an incoming battle, a battle report or a public path. The constructor leaves Type as
 * Unknown, and each SetFor method sets the kind and copies progress and time from its source. The
 * query methods switch on Type and read only the source object that the matching setter stored.
 * The setters never clear fields written by an earlier setter, so a marker that is set again keeps
 * its older source objects.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.KingdomInfo;
using Belvevik.Kotr.Model.WorldMap;
using System;
public class PathMarkerData
{
    /// <summary>
    /// Three groups of kinds: our own outgoing march (Travelling), attacks on us that we have or
    /// have not detected, another player's public march, and our commander coming home with or
    /// without a battle.
    /// </summary>
    public enum PathMarkerType
    {
        Unknown,
        Travelling,
        DetectedIncoming,
        UnDetectedIncoming,
        Public,
        ReturningFromBattle,
        ReturningFromNoBattle
    }

    public PathMarkerType Type { get; private set; }

    public string PathId { get; private set; }
    /// <summary>
    /// Progress is taken from the source's journey completion or battle travel percentage when a
    /// setter runs, and can be updated afterwards without changing the kind.
    /// </summary>
    public float Progress { get; set; }
    public long TravelTimeMilliseconds { get; set; }

    public string OurKingdomName { get; private set; }
    public string OurKingdomId { get; private set; }

    public CommanderData CommanderData { get; private set; }
    public IBattle Battle { get; private set; }
    public BattleReport BattleReport { get; private set; }
    public PublicPath PublicPath { get; private set; }
    /// <summary>
    /// Starts false and is only ever changed from outside this class.
    /// </summary>
    public bool PublicDetected { get; set; }
    
    /// <summary>
    /// Origin is stored by every setter, but only the Travelling, DetectedIncoming and
    /// ReturningFromBattle setters store a destination; the others leave it as it was, which is
    /// null on a fresh marker.
    /// </summary>
    public KingdomInfo OriginKingdomInfo { get; private set; }
    public KingdomInfo DestinationKingdomInfo { get; private set; }
    
    public PathMarkerData(string pathId, string ourKingdomName, string ourKingdomId)
    {
        // Unknown makes every query fall to its default branch until a SetFor method runs.
        Type = PathMarkerType.Unknown;
        PathId = pathId;
        OurKingdomName = ourKingdomName;
        OurKingdomId = ourKingdomId;

        OriginKingdomInfo = null;
        DestinationKingdomInfo = null;

        PublicDetected = false;
    }

    /// <summary>
    /// commanderData and its Commander must be non-null, because progress and time are read from
    /// them here.
    /// </summary>
    public void SetForTravelling(CommanderData commanderData, KingdomInfo originInfo, KingdomInfo destInfo)
    {
        Type = PathMarkerType.Travelling;
        CommanderData = commanderData;
        Progress = commanderData.Commander.JourneyCompletion;
        TravelTimeMilliseconds = commanderData.Commander.TravelTimeRemaining.TotalMilliseconds;
        OriginKingdomInfo = originInfo;
        DestinationKingdomInfo = destInfo;
    }

    public void SetForDetectedIncoming(IBattle battle, KingdomInfo originInfo, KingdomInfo destInfo)
    {
        Type = PathMarkerType.DetectedIncoming;
        Battle = battle;
        Progress = battle.PercrentageTravelComplete();
        TravelTimeMilliseconds = battle.GetTimeTillAttack();
        OriginKingdomInfo = originInfo;
        DestinationKingdomInfo = destInfo;
    }

    /// <summary>
    /// An undetected attack gets no destination, so GetTargetName and the other queries for this
    /// kind rely on the origin and the battle only.
    /// </summary>
    public void SetForUnDetectedIncoming(IBattle battle, KingdomInfo originInfo)
    {
        Battle = battle;
        Type = PathMarkerType.UnDetectedIncoming;

        Battle = battle;
        Progress = battle.PercrentageTravelComplete();
        TravelTimeMilliseconds = battle.GetTimeTillAttack();
        OriginKingdomInfo = originInfo;
    }

    /// <summary>
    /// A public path keeps no commander or battle, so only the queries that handle Public through
    /// PublicPath or the origin work for it.
    /// </summary>
    public void SetForPublic(PublicPath path, KingdomInfo originInfo)
    {
        Type = PathMarkerType.Public;
        PublicPath = path;
        Progress = path.JourneyCompletion;
        TravelTimeMilliseconds = path.MillisUntilArrival;
        OriginKingdomInfo = originInfo;
    }

    /// <summary>
    /// Both the report and the commander are stored. The report answers attacker side, troops and
    /// battle type, while the commander supplies progress, time and the commander id.
    /// </summary>
    public void SetForReturningFromBattle(BattleReport battleReport, CommanderData commanderData, KingdomInfo originInfo, KingdomInfo destInfo)
    {
        Type = PathMarkerType.ReturningFromBattle;
        BattleReport = battleReport;
        CommanderData = commanderData;
        Progress = commanderData.Commander.JourneyCompletion;
        TravelTimeMilliseconds = commanderData.Commander.TravelTimeRemaining.TotalMilliseconds;
        OriginKingdomInfo = originInfo;
        DestinationKingdomInfo = destInfo;
    }

    public void SetForReturningFromNoBattle(CommanderData commanderData, KingdomInfo originInfo)
    {
        Type = PathMarkerType.ReturningFromNoBattle;
        CommanderData = commanderData;
        Progress = commanderData.Commander.JourneyCompletion;
        TravelTimeMilliseconds = commanderData.Commander.TravelTimeRemaining.TotalMilliseconds;
        OriginKingdomInfo = originInfo;
    }

    /// <summary>
    /// True only for a returning marker that holds a battle report whose spoils include a positive
    /// amount of any of the five resources. For example, Food 0 and Silver 3 gives true. A
    /// ReturningFromNoBattle marker that never had a report set returns false.
    /// </summary>
    public bool HasLoot
    {
        get
        {
            if (IsReturning())
            {
                if (null != BattleReport)
                {
                    if (BattleReport.Spoils.Food > 0 ||
                        BattleReport.Spoils.Stone > 0 ||
                        BattleReport.Spoils.Ore > 0 ||
                        BattleReport.Spoils.Timber > 0 ||
                        BattleReport.Spoils.Silver > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Scout and resource-tile marches never count as attacks. Any other Travelling march asks its
    /// pending battle, which must then be non-null. Returning markers use the report's side, and
    /// every other kind returns false.
    /// </summary>
    public bool IsAttacker()
    {
        bool isAttacker = false;

        switch (Type)
        {
            case PathMarkerType.Travelling:
                var type = CommanderData.Commander.DeploymentData.DeploymentType;
                if (type == BType.SCOUT ||
                    type == BType.RESOURCE_TILE)
                {
                    isAttacker = false;
                }
                else
                {
                    isAttacker = CommanderData.PendingBattle.IsAttacker;
                }

                break;

            case PathMarkerType.ReturningFromBattle:
                isAttacker = BattleReport.IsAttacker;
                break;

            default:
                isAttacker = false;
                break;
        }

        return isAttacker;
    }

    public bool IsIncoming()
    {
        return (Type == PathMarkerType.DetectedIncoming || Type == PathMarkerType.UnDetectedIncoming);
    }

    public bool IsDetectedIncoming()
    {
        return Type == PathMarkerType.DetectedIncoming;
    }

    public bool IsReturning()
    {
        return (Type == PathMarkerType.ReturningFromBattle || Type == PathMarkerType.ReturningFromNoBattle);
    }

    /// <summary>
    /// Only an outgoing Travelling march reads the recall flag from its deployment; every other
    /// kind reports not recalled.
    /// </summary>
    public bool IsRecalled()
    {
        bool isRecalled = false;

        switch (Type)
        {
            case PathMarkerType.Travelling:
                isRecalled = CommanderData.Commander.DeploymentData.IsRecalled;
                break;

            default:
                isRecalled = false;
                break;
        }

        return isRecalled;
    }

    /// <summary>
    /// For outgoing or post-battle markers the target is the destination kingdom, or an empty
    /// string when none was stored. For a no-battle return, an incoming attack or a public path the
    /// origin name is used, so OriginKingdomInfo must be non-null for those kinds.
    /// </summary>
    public string GetTargetName()
    {
        string attacker = null;

        switch (Type)
        {
            case PathMarkerType.Travelling:
                if (null != DestinationKingdomInfo)
                {
                    attacker = DestinationKingdomInfo.Name;
                }
                else
                {
                    attacker = string.Empty;
                }
                break;

            case PathMarkerType.ReturningFromBattle:
                if (null != DestinationKingdomInfo)
                {
                    attacker = DestinationKingdomInfo.Name;
                }
                else
                {
                    attacker = string.Empty;
                }
                break;

            case PathMarkerType.ReturningFromNoBattle:
                attacker = OriginKingdomInfo.Name;
                break;

            case PathMarkerType.DetectedIncoming:
            case PathMarkerType.UnDetectedIncoming:
                attacker = OriginKingdomInfo.Name;
                break;

            case PathMarkerType.Public:
                attacker = OriginKingdomInfo.Name;
                break;

            default:
                attacker = string.Empty;
                break;
        }

        return attacker;
    }

    /// <summary>
    /// Incoming, public and Unknown markers report 0 troops. After a battle the count comes from
    /// whichever side of the report we fought on.
    /// </summary>
    public int GetTotalTroops()
    {
        int troopCount = 0;

        switch (Type)
        {
            case PathMarkerType.Travelling:
            case PathMarkerType.ReturningFromNoBattle:
                troopCount = CommanderData.Commander.Army.TotalTroops;
                break;

            case PathMarkerType.ReturningFromBattle:
                troopCount = BattleReport.IsAttacker ? BattleReport.GetAttackingTroopCount() : BattleReport.GetDefendingTroopCount();
                break;

            default:
                troopCount = 0;
                break;
        }

        return troopCount;
    }

    /// <summary>
    /// Unknown yields -1, not 0. Incoming attacks take the attacker's commander from the battle.
    /// </summary>
    public int GetCommanderId()
    {
        int commanderId = 0;

        switch (Type)
        {
            case PathMarkerType.Travelling:
            case PathMarkerType.ReturningFromBattle:
            case PathMarkerType.ReturningFromNoBattle:
                commanderId = CommanderData.Commander.Id;
                break;

            case PathMarkerType.DetectedIncoming:
            case PathMarkerType.UnDetectedIncoming:
                commanderId = Battle.GetAttackerCommanderId();
                break;

            case PathMarkerType.Public:
                commanderId = PublicPath.CommanderId;
                break;

            default:
                commanderId = -1;
                break;
        }

        return commanderId;
    }

    /// <summary>
    /// For our own commanders this returns the deployment's TargetName. Incoming attacks return the
    /// attacker's user id from the battle, and public paths return the path's attacker.
    /// </summary>
    public string GetUserId()
    {
        string attackerUserId = string.Empty;

        switch (Type)
        {
            case PathMarkerType.Travelling:
            case PathMarkerType.ReturningFromBattle:
            case PathMarkerType.ReturningFromNoBattle:
                attackerUserId = CommanderData.Commander.DeploymentData.TargetName;
                break;

            case PathMarkerType.DetectedIncoming:
            case PathMarkerType.UnDetectedIncoming:
                attackerUserId = Battle.GetAttackerUserId();
                break;

            case PathMarkerType.Public:
                attackerUserId = PublicPath.GetAttacker();
                break;

            default:
                attackerUserId = string.Empty;
                break;
        }

        return attackerUserId;
    }

    /// <summary>
    /// This defaults to our own kingdom id and switches to the attacking player only for incoming
    /// and public markers. UIPathMarker uses the same choice for the sigil owner.
    /// </summary>
    public string CurrentUserId
    {
        get
        {
            string currentUserId = OurKingdomId;

            switch (Type)
            {
                case PathMarkerType.DetectedIncoming:
                    currentUserId = Battle.GetAttackerUserId();
                    break;

                case PathMarkerType.UnDetectedIncoming:
                    currentUserId = Battle.GetAttackerUserId();
                    break;

                case PathMarkerType.Public:
                    currentUserId = PublicPath.GetAttacker();
                    break;
            }

            return currentUserId;
        }
    }
    /// <summary>
    /// A Travelling march to a resource tile reports "RESOURCE_TILE". Any other Travelling march
    /// reports its pending battle's type, or an empty string when there is no pending battle. A
    /// no-battle return reports "RECALL", while public and Unknown markers give an empty string.
    /// </summary>
    public string GetAttackType()
    {
        string attackType = string.Empty;

        switch (Type)
        {
            case PathMarkerType.Travelling:
                var type = CommanderData.Commander.DeploymentData.DeploymentType;
                if (type == BType.RESOURCE_TILE)
                {
                    attackType = "RESOURCE_TILE";
                }
                else if (null != CommanderData.PendingBattle)
                {
                    attackType = CommanderData.PendingBattle.BattleType;
                }

                break;

            case PathMarkerType.ReturningFromBattle:
                attackType = BattleReport.BattleType;
                break;

            case PathMarkerType.ReturningFromNoBattle:
                attackType = "RECALL";
                break;

            case PathMarkerType.DetectedIncoming:
            case PathMarkerType.UnDetectedIncoming:
                attackType = Battle.BattleType();
                break;

            default:
                attackType = string.Empty;
                break;
        }

        return attackType;
    }

    /// <summary>
    /// This reads CommanderData whatever the Type, so it needs a marker set from a commander. It
    /// falls back to FOOD when the commander has no resource tile.
    /// </summary>
    public ResourceTypes GetResourceType()
    {
        if (null != CommanderData.ResourceTile)
        {
            return CommanderData.ResourceTile.Type;
        }

        return ResourceTypes.FOOD;
    }
}
