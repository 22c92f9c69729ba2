/*
 * Network command that asks the server to start a PvE attack, turning an InitiateAttackEvent into
 * a request body and any reply into an InitiateAttackResponseEvent.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Pve.Events;
using Belvevik.Kotr.Controller;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Api;

using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Pve.Command {
public class InitiateAttackCommand : BaseNetCommand {
    public InitiateAttackCommand(BaseNetContext context) : base(context)
    {
    }

    public override string GetPath() {
        return "initiate_pve_attack";
    }

    public override string GetRequestBody(Event evt) {
        // The cast throws for any other event type, so this command must only receive
        // InitiateAttackEvent.
        InitiateAttackEvent e = (InitiateAttackEvent)evt;

        // Body shape is {"x", "y", "squad_id", "path": {"points": [{"x", "y"}, ...]}}, with points
        // in route order and squad_id taken from CommanderId.
        JsonNode reqRoot = new JsonNode(JsonNode.Type.OBJECT);
        reqRoot.AddField("x", e.Position.X);
        reqRoot.AddField("y", e.Position.Y);
        reqRoot.AddField("squad_id", e.CommanderId);

        JsonNode reqPath = new JsonNode(JsonNode.Type.OBJECT);
        reqRoot.AddField("path", reqPath);

        JsonNode reqPathPoints = new JsonNode(JsonNode.Type.ARRAY);
        reqPath.AddField("points", reqPathPoints);

        foreach (MapPoint p in e.Path.Points) {
            JsonNode reqPoint = new JsonNode(JsonNode.Type.OBJECT);
            reqPoint.AddField("x", p.X);
            reqPoint.AddField("y", p.Y);
            reqPathPoints.Add(reqPoint);
        }

        return reqRoot.print();
    }

    protected override ResponseEvent GetResponseEvent(JsonNode responseData, bool hasErrors, Event trigger) {
        // Only the error flag is passed on; the response data is not read.
        return new InitiateAttackResponseEvent(hasErrors);
    }
}
}
