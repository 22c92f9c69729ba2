/*
 * Combines buff values read through a SQL client and keeps four per-user shrine buff totals
 * current. The first Update that finds a user id starts a callback chain: the kingdom info is
 * requested, then the alliance info if the kingdom has an alliance, then each shrine's info. Every
 * shrine reply recalculates the four user buffs. CalcBuff queries buffs by category and optional
 * filters, narrows them to the requested ids, and folds their values with the operation and cap of
 * the first matching buff. LoadRow passes rows to the same client that GetBuffs queries.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.KingdomInfo;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Service
{
    public class BuffService : BaseService, IBuffService
    {
        /// <summary>
        /// These three services are fetched again on every Update, so LoadUserBuffs and the
        /// callbacks depend on Update having run at least once.
        /// </summary>
        InfoService<KingdomInfo> _kis;
        InfoService<AllianceInfo> _ais;
        InfoService<ShrineInfo> _sis;
        /// <summary>
        /// Cached shrine info keyed by shrine id. ShrineHandler fills it, and RecalculateUserBuffs
        /// prunes it against _shrineIds.
        /// </summary>
        Dictionary<string, ShrineInfo> _shrines;
        /// <summary>
        /// The latest shrine id list. LoadShrines replaces it as a whole.
        /// </summary>
        List<string> _shrineIds;
        /// <summary>
        /// Stays null until the first Update and stops the buff load from starting twice.
        /// </summary>
        string _userId;

		/********************************************************************************
		 * BASE													   							*
		 *******************************************************************************/
        public BuffService(Belvevik.RoboPuppy.Context ctx) : base(ctx)
        {
            this.SqlClient = new Piggy();
            _shrines = new Dictionary<string, ShrineInfo>();
            _shrineIds = new List<string>();
            UserAttBuff = 0;
            UserHpBuff = 0;
            UserSpeedBuff = 0;
            UserHealBuff = 0;
        }


		/********************************************************************************
		 * PUBLIC					  							   							*
		 *******************************************************************************/
        public double UserHpBuff { get; private set; }
        public double UserAttBuff { get; private set; }
        public double UserSpeedBuff { get; private set; }
        public double UserHealBuff { get; private set; }

		/********************************************************************************
		 * PRIVATE					  							   							*
		 *******************************************************************************/
        Piggy SqlClient
        {
            get;
            set;
        }

		/********************************************************************************
		 * HOOKS										   							*
		 *******************************************************************************/
        public override void Update(KotrModel model)
        {
            _kis = (InfoService<KingdomInfo>)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.KINGDOM_INFO_SERVICE);
            _ais = (InfoService<AllianceInfo>)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.ALLIANCE_INFO_SERVICE);
            _sis = (InfoService<ShrineInfo>)KotrContext.Instance.Services.GetService(KotrContext.ServiceType.SHRINE_INFO_SERVICE);
            // Later Updates refresh the services but do not reload. If model.Kingdom.UserId is
            // null, the next Update tries again.
            if (_userId == null)
            {
                _userId = model.Kingdom.UserId;
                LoadUserBuffs();
            }
        }

		public void LoadRow(params string[] values)
		{
			this.SqlClient.LoadRow(values);
		}


		public List<Buff> GetBuffs(BuffCategories? category = null, BuffTypes? type = null, bool? playerOnly = null, List<int> buffIds = null)
		{
			// A null filter stays null, meaning no filter. Otherwise the enum's integer is used,
			// and playerOnly true becomes "1" and false becomes "0".
			string category_str = category == null ? null : ((int)category).ToString();
			string type_str = type == null ? null :((int)type).ToString();
			string playerOnly_str = playerOnly == null ? null : Convert.ToInt32(playerOnly).ToString();
			
			return this.SqlClient.GetBuffs(category_str, type_str, playerOnly_str, buffIds);
		}

		/// <summary>Calculates a single buff</summary>
		/// <param name="category">Category</param>
		/// <param name="type">Type (e.g. Alliance, Shrine). Leave blank to take all</param>
		/// <param name="playerOnly">Player only flag</param>
		/// <param name="buffIds">Buff ids to restrict to. Leave blank to take all</param>
		/// <returns>Total strength of all matching buffs</returns>
		public float CalcBuff(BuffCategories category, BuffTypes? type = null, bool? playerOnly = null, List<int> buffIds = null)
		{
			// gets the buffs in accordance to the parameters
			List<Buff> buffs = GetBuffs(category, type, playerOnly, buffIds);
			// The same ids filter the query and then this in-memory pass.
			List<Buff> allBuffs = GetAllBuffs(buffs, buffIds);

			// Only the first buff's Op and Cap are read. Any differing Op or Cap on later buffs is
			// ignored.
			BuffAggregationData dat = GetBuffOps(allBuffs);
			double result = dat.ResultBase;
			foreach(Buff buff in allBuffs)
			{
				// With no matching buffs, Op is null and the loop has nothing to visit, so
				// CalcBuff returns 0.
				if(dat.Op != null)
				{
					switch(dat.Op)
					{
						case BuffOps.ADD:
						{
							result += buff.Value;
							break;
						}
						case BuffOps.MUL:
						{
							result *= buff.Value;
							break;
						}
						case BuffOps.MIN:
						{
							result = Math.Min(result, buff.Value);
							break;
						}
						case BuffOps.MAX:
						{
							result = Math.Max(result, buff.Value);
							break;
						}
					}
				}
				// The cap is applied after each buff, not once at the end. A negative cap acts as
				// a floor and any other cap as a ceiling. For example, ADD over 0.1, 0.2 and 0.3
				// with cap 0.25 goes 0.1, then 0.3 clipped to 0.25, then 0.55 clipped to 0.25.
				if(dat.Cap != null)
				{
					if(dat.Cap < 0)
					{
						result = Math.Max(result, dat.Cap.Value);
					}
					else
					{
						result = Math.Min(result, dat.Cap.Value);
					}
				}
			}
			// Rounds to three decimals, so 0.12345 becomes 0.123.
			return (float)Math.Round(result, 3);
		}

		/// <summary>Calculates all buffs for each buff category, regardless of which BuffOp they use</summary>
		/// <param name="ids">The buff ids to restrict the calculation to</param>
		/// <returns>A map of the categories and their final values</returns>
		public Dictionary<BuffCategories, double> GetBuffTotals(List<int> ids)
		{
			Dictionary<BuffCategories, double> buffs = new Dictionary<BuffCategories, double>();
			foreach(BuffCategories category in Enum.GetValues(typeof(BuffCategories)))
			{
				double value = CalcBuff(category, null, null, ids);
				// Categories that total exactly zero are left out, so a missing key means zero.
				if(value != default(double))
				{
					buffs[category] = value;
				}
			}
			return buffs;
		}

		/***************
		 * CONVENIENCE FUNCTIONS
		 * *************/

		public void LoadUserBuffs()
		{
			if(_userId != null)
			{
				_kis.Request(_userId, KingdomInfoRecieved, false);
			}
		}

		void KingdomInfoRecieved(string userId, KingdomInfo info)
		{
			// A kingdom without an alliance uses its own shrine list. Otherwise the alliance's
			// list is requested.
			if(info.Alliance == null)
			{
				LoadShrines(info.Shrines);
			}
			else
			{
				_ais.Request(info.Alliance, AllianceInfoRecieved, false);
			}
		}

		void AllianceInfoRecieved(string allianceId, AllianceInfo info)
		{
			LoadShrines(info.Shrines);
		}

		void LoadShrines(List<string> shrines)
		{
			// The list is replaced before any request, so the next recalculation drops cached
			// shrines that are no longer listed.
			_shrineIds = shrines;
			foreach(string id in shrines)
			{
				_sis.Request(id, ShrineHandler, false);
			}
		}

		void ShrineHandler(string shrineId, ShrineInfo info)
		{
			_shrines[shrineId] = info;
			RecalculateUserBuffs();
		}

		void RecalculateUserBuffs()
		{
			List<int> types = new List<int>();
			// Iterates over a copy of the keys because entries are removed during the loop.
			foreach(string id in new List<string>(_shrines.Keys))
			{
				if(!_shrineIds.Contains(id))
				{
					_shrines.Remove(id);
				}
				else
				{
					ShrineInfo shrineInfo = _shrines[id];
					// Each shrine's Type integer is used as the buff id for filtering. Two shrines
					// of the same type add that id twice.
					types.Add((int)shrineInfo.Type);
				}
			}
			// Atk
			UserAttBuff = CalcBuff(BuffCategories.ATTACK, BuffTypes.SHRINE, null, types);
			// DEF
			UserHpBuff = CalcBuff(BuffCategories.HP, BuffTypes.SHRINE, null, types);
			// SPEED
			UserSpeedBuff = CalcBuff(BuffCategories.ARMY_SPEED, BuffTypes.SHRINE, null, types);
			// HEAL
			UserHealBuff = CalcBuff(BuffCategories.HEAL_TIME_REDUCTION, BuffTypes.SHRINE, null, types);
		}

		BuffAggregationData GetBuffOps(List<Buff> buffs)
		{
			double result = 0;
			if(buffs != null && buffs.Count > 0)
			{
				BuffOps op = buffs[0].Op;
				double? cap = buffs[0].Cap;
				// The starting value is 1 for MUL and the first buff's value for MIN or MAX. For
				// ADD and any other op it is 0.
				if(op == BuffOps.MUL)
				{
					 result = 1;
				}
				else if(op == BuffOps.MIN || op == BuffOps.MAX)
				{
					result = buffs[0].Value;
				}
				return new BuffAggregationData(result, op, cap);
			}
			return new BuffAggregationData(result, null, null);
		}

		List<Buff> GetAllBuffs(List<Buff> buffs, List<int> buffIds)
		{
			List<Buff> allBuffs = new List<Buff>();
			// Null or empty input yields an empty list.
			if(buffs != null && buffs.Count > 0)
			{
				if(buffIds != null && buffIds.Count > 0)
				{
					foreach(Buff buff in buffs)
					{
						// A buff is added once for each matching id, so duplicate ids count it
						// more than once. With ADD, ids [3, 3] add buff 3's value twice.
						foreach(int id in buffIds)
						{
							if(buff.Id == id)
							{
								allBuffs.Add(buff);
							}
						}
					}
				}
				else
				{
					// With no id filter, the query's own list is returned rather than a copy.
					allBuffs = buffs;
				}
			}
			return allBuffs;
		}
    }
}
