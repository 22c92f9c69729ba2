/*
 * Exposes player-versus-environment targets taken from the model, with lookups by map position or
 * id and a per-level camp breakdown from static data. Update stores the latest Targets reference,
 * and every query reads from it. Before any targets arrive, the queries return an empty list or
 * null. Attacks go out as an event on this service's own EventBus, which maps INITIATE_ATTACK to a
 * command bound to the game server address.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Pve;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Scouting;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Kotr.Pve.Events;
using Belvevik.Kotr.Pve.Command;

namespace Belvevik.Kotr.Service {
	public class PveService : BaseService, IModelService, IPveService {
		private Targets Targets { get; set; }

		public EventBus EventBus { get; set; }

		public PveService(KotrContext context) : base(context) {
			this.EventBus = new EventBus();
			string gameServerAddress = context.GameServerAddress;
			RequestMaker requestMaker = context.RequestMaker;
			EventBus.MapCommand(EventTypes.INITIATE_ATTACK.ToString(), new InitiateAttackCommand(new Controller.BaseNetCommand.BaseNetContext(requestMaker, gameServerAddress, context.ClientVersion)));
		}

		public override void Update(KotrModel model) {
			this.Targets = model.Targets;
		}

		/// <summary>
		/// Returns the model's list itself when targets exist. Otherwise it returns a new empty
		/// list, never null.
		/// </summary>
		public List<Target> GetCurrentTargets() {
			if (this.Targets != null) {
				return this.Targets.TargetList;
			}
			return new List<Target>();
		}

		public bool IsPveAtPos(int x, int y) {
			return this.GetTargetByPos(x, y) != null;
		}

		/// <summary>
		/// Returns the first target at exactly (x, y), or null when none matches or no targets are
		/// loaded.
		/// </summary>
		public Target GetTargetByPos(int x, int y) {
			if (this.Targets != null) {
				foreach(var target in this.Targets.TargetList) {
					if (target.Position.X == x && target.Position.Y == y) {
						return target;
					}
				}
			}
				return null;
			}

		public Target GetTargetById(string id) {
			if (this.Targets != null) {
				foreach (var target in this.Targets.TargetList) {
					if (target.Id.Equals(id)) {
						return target;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Levels count from 1, so level 3 reads index 2. A level above the number of entries
		/// returns null.
		/// </summary>
		public ArmyBreakdown GetPveCampBreakdown(int level) {
			List<ArmyBreakdown> armyBreakdown = KotrContext.Instance.Model.StaticModel.PveBreakdown;
			if (level > armyBreakdown.Count) {
				return null;
			}

			return armyBreakdown[level - 1];
		}

		/// <summary>
		/// Only dispatches the attack event; the mapped InitiateAttackCommand carries out the
		/// request.
		/// </summary>
		public void InitiateAttack(MapPoint pos, int commanderId, TravelPath path) {
			EventBus.Dispatch(new InitiateAttackEvent(pos, commanderId, path));
		}
	}
}
