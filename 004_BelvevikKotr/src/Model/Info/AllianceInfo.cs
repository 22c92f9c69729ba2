/*
 * Caches an alliance's name, sigil, member lists and shrines parsed from server JSON, along with
 * the fetch time, so IsFresh can report whether the data is under 120 seconds old. A JSON null
 * yields one shared static default instance, named "?" and flagged by IsDefault. The client-side
 * add and remove methods edit the lists in place and keep a user in at most one of Members and
 * PendingMembers. Because the default is shared, editing its lists changes it for every caller
 * that received it.
 */
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Utility;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model.Info{
    public class AllianceInfo : IInfo {
        /// <summary>
        /// Created once when the type is initialized, so its fetchTime is that moment and it stops
        /// being fresh 120 seconds later.
        /// </summary>
        private static readonly AllianceInfo _defaultAllianceInfo =new AllianceInfo(){Name="?",Sigil=string.Empty,PendingMembers=new List<string>(), Shrines=new List<string>(),Members=new List<string>()
		,fetchTime=KotrContext.Instance.DateTimeFactory.UtcNow, _default=true
        };
        private bool _default=false;
        public string Name { get; protected set; }
        public string Sigil { get; protected set; }//not NULL by default
        public List<String> PendingMembers { get; protected set; }//not NULL by default
        public List<String> Members { get; protected set; }//not NULL by default
        public List<String> Shrines { get; protected set; }//not NULL by default
        /// <summary>
        /// Treats the first entry of Members as the creator, which depends on the server's
        /// ordering; returns null when there are no members.
        /// </summary>
        public String Creator { get{if(Members.Count > 0)return Members[0];else return null;} }
        public int MaxMembers { get{return allianceConfig.AllianceLimit;} }
        /// <summary>
        /// Counts the current user as belonging whether they are pending or a full member.
        /// </summary>
        public bool ContainsPlayer() {
            return PendingMembers.Contains(KotrContext.Instance.Model.Kingdom.UserId) || Members.Contains(KotrContext.Instance.Model.Kingdom.UserId); 
        }
        /// <summary>
        /// Pending requests count toward the limit: with a limit of 20, 15 members plus 5 pending
        /// make the alliance full.
        /// </summary>
        public bool IsFull { get { return PendingMembers.Count + Members.Count >= allianceConfig.AllianceLimit; } }
		private AllianceConfig allianceConfig{get{return KotrContext.Instance.Model.StaticModel.Config.AllianceConfig;}}
		private Utility.CustomDateTime fetchTime;
		/// <summary>
		/// Fresh for 120 seconds after fetchTime: data fetched at 10:00:00 is fresh until just
		/// before 10:02:00.
		/// </summary>
		public bool IsFresh(){
			return (fetchTime+CustomTimeSpan.FromSeconds(120)) > KotrContext.Instance.DateTimeFactory.UtcNow;
		}
		public bool IsDefault{ get{ return _default; } }

        /// <summary>
        /// The Contains guards prevent duplicates on repeat calls, and removing the user from the
        /// other list makes a promotion from pending to member a move rather than a copy.
        /// </summary>
        public void AddClientSideMember(bool pending, string userId)
        {
            if (pending) {
                if(!this.PendingMembers.Contains(userId))
                    this.PendingMembers.Add(userId);
                if (this.Members.Contains(userId))
                    this.Members.Remove(userId);
            }
            else {
                if(!this.Members.Contains(userId))
                    this.Members.Add(userId);
                if (this.PendingMembers.Contains(userId))
                    this.PendingMembers.Remove(userId);
            }
        }
        public void RemoveClientSideMember(string userId)
        {
            if (this.PendingMembers.Contains(userId))
                this.PendingMembers.Remove(userId);
            if (this.Members.Contains(userId))
                this.Members.Remove(userId);
        }
		/// <summary>
		/// Each list keeps only STRING entries, so nulls or other node types from the server are
		/// dropped.
		/// </summary>
		public static AllianceInfo FromJson(JsonNode json)
		{
			if(json.type == JsonNode.Type.NULL)
			{
				return _defaultAllianceInfo;
			}
			
			List<string> pendingMembers = new List<string>();
			foreach(JsonNode pendingMember in json.GetField("pending_members").list){
				if(pendingMember.type == JsonNode.Type.STRING)
					pendingMembers.Add(pendingMember.str);
			}
			
			List<string> normalMembers = new List<string>();
			foreach(JsonNode normalMember in json.GetField("members").list){
				if(normalMember.type == JsonNode.Type.STRING)
					normalMembers.Add(normalMember.str);
			}
			List<string> shrines = new List<string>();
			foreach(JsonNode shrine in json.GetField("shrines").list){
				if(shrine.type == JsonNode.Type.STRING)
					shrines.Add(shrine.str);
			}

			return new AllianceInfo {
				Name = json.GetNullableField("name").str,
                Sigil = json.HasFieldValue("sigil") ? json["sigil"].str : null,
				PendingMembers = pendingMembers,
				Shrines=shrines,
				Members=normalMembers
				,fetchTime=KotrContext.Instance.DateTimeFactory.UtcNow
				,_default=false
			};
		}
    }
    
}
