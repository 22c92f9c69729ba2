/*
 * Event UPDATE_DEFENSES carrying unit slot lists keyed by string; the caller's dictionary is held
 * by reference, not copied.
 */
using Belvevik.RoboPuppy;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
namespace Belvevik.Kotr.Context.Events {
    public partial class UpdateDefensesEvent : Event {
        private Dictionary<string, List<IUnitSlot>> _deploymentData;

        public UpdateDefensesEvent(Dictionary<string, List<IUnitSlot>> deploymentData) : base("UPDATE_DEFENSES") {
            _deploymentData = deploymentData;
        }
    }
}
