/*
 * Exposes an event's defence deployment as unit-slot lists grouped under string keys.
 */
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
namespace Belvevik.Kotr.Context.Events {
    public partial class UpdateDefensesEvent : Event {
        public Dictionary<string, List<IUnitSlot>> DeploymentData {
            get { return _deploymentData; }
        }
    }
}
