/*
 * Keeps buff rows in an SQLite database held in memory on one connection, so each Piggy has its
 * own rows for as long as that connection is open. The constructor opens the connection and runs
 * Setup, so the table and indexes exist before LoadRow or GetBuffs is called. LoadRow inserts one
 * row from seven preformatted strings. GetBuffs builds an optional WHERE clause, orders rows by OP
 * and maps each row to a Buff.
 */
using System;
using System.Collections.Generic;
using System.Data;
using UnityEngine;
using Community.CsharpSqlite.SQLiteClient;

/// ************************************************************************
/// In-memory SQLite store for buffs.
/// we support the following
/// 
/// 1 - load rows of buff values
/// 2 - query buffs by category, type and player flag
/// ************************************************************************

public class Piggy
{
	
	private const string TABLE_NAME = "buffs";
	private IDbConnection dbcon;

	public Piggy()
	{
		string conn = "URI=file::memory:,version=3";
		dbcon = new SqliteConnection(conn);
		dbcon.Open();
		Setup();
	}

	private void Setup()
	{
		using (IDbCommand dbcmd = dbcon.CreateCommand()) {
			dbcmd.CommandText = String.Format(@"CREATE TABLE IF NOT EXISTS '{0}' (
            'CATEGORY' INTEGER DEFAULT (null),
            'TYPE' INTEGER DEFAULT (null),
            'BUFF_ID' INTEGER DEFAULT (null),
            'OP' INTEGER DEFAULT (null),
            'VALUE' FLOAT DEFAULT (null),
            'PLAYER_ONLY' BOOLEAN DEFAULT (null),
            'CAP' DOUBLE)", TABLE_NAME);
			dbcmd.ExecuteNonQuery();
			dbcmd.CommandText = String.Format("CREATE INDEX IF NOT EXISTS category_idx ON {0} (category);", TABLE_NAME);
			dbcmd.ExecuteNonQuery();
			dbcmd.CommandText = String.Format("CREATE INDEX IF NOT EXISTS type_idx ON {0} (type);", TABLE_NAME);
			dbcmd.ExecuteNonQuery();
			dbcmd.CommandText = String.Format("CREATE INDEX IF NOT EXISTS player_only_idx ON {0} (player_only);", TABLE_NAME);
			dbcmd.ExecuteNonQuery();
		}
	}
	
	public void LoadRow(params string[] values)
	{
		using(IDbCommand dbcmd = dbcon.CreateCommand()) {
			String cmdStr1 = String.Format("INSERT INTO {0} (CATEGORY, TYPE, OP, VALUE, PLAYER_ONLY, BUFF_ID, CAP)", TABLE_NAME);
			// Values go into the SQL text by position as given: 0 CATEGORY, 1 TYPE, 2 OP, 3 VALUE,
			// 4 PLAYER_ONLY, 5 BUFF_ID, 6 CAP. Each must already be a valid SQL literal, and fewer
			// than seven values makes String.Format throw FormatException.
			String cmdStr2 = String.Format(" VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6});", values);
			dbcmd.CommandText = cmdStr1 + cmdStr2;
			dbcmd.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Prefixes AND only when queryList already holds a filter, so callers add to queryList after
	/// calling. For category 2 and type 3 the result is " CATEGORY=2  AND  TYPE=3 ".
	/// </summary>
	private void AddSelectQueryParam(ref string queryStr, List<string> queryList, string query) {
		if(queryList.Count > 0) {
			queryStr += " AND ";
		}
		queryStr += String.Format(" {0} ", query);
	}

	public List<Belvevik.Kotr.Model.Buffs.Buff> GetBuffs(string category = null, string type = null, string playerOnly = null, List<int> buffIds = null) 	{
		
		List<Belvevik.Kotr.Model.Buffs.Buff> buffs = new List<Belvevik.Kotr.Model.Buffs.Buff>();
		using(IDbCommand dbcmd = dbcon.CreateCommand()) {
			string queryStr = "";
			List<string> queryList = new List<string>();
			if(!string.IsNullOrEmpty(category)) {
				
				AddSelectQueryParam(ref queryStr, queryList, String.Format("CATEGORY={0}", category));
				queryList.Add(category);
			}
			if(!string.IsNullOrEmpty(type)) {
				AddSelectQueryParam(ref queryStr, queryList, String.Format("TYPE={0}", type));
				queryList.Add(type);
			}
			if(!string.IsNullOrEmpty(playerOnly)) {
				AddSelectQueryParam(ref queryStr, queryList, String.Format("PLAYER_ONLY={0}", playerOnly));
				queryList.Add(playerOnly);
			}
			string whereStr = queryStr.Length > 0 ? " WHERE " + queryStr : "";
			// The reader indexes below follow this SELECT order, which puts BUFF_ID third and
			// PLAYER_ONLY before VALUE, unlike the table and the INSERT.
			dbcmd.CommandText = String.Format("SELECT CATEGORY, TYPE, BUFF_ID, OP, PLAYER_ONLY, VALUE, CAP FROM {0}{1} ORDER BY OP ASC", TABLE_NAME, whereStr);
			using(IDataReader reader = dbcmd.ExecuteReader()) {
				while(reader.Read()) {
					// buffIds is applied after the query, so null keeps every row and an empty
					// list keeps none. PlayerOnly needs the stored value to read back as a string
					// that Boolean.Parse accepts.
					int id = (int)reader[2];
					if(buffIds == null || buffIds.Contains(id)) buffs.Add(new Belvevik.Kotr.Model.Buffs.Buff{
						Category = (Belvevik.Kotr.Model.Buffs.BuffCategories)(int)reader[0], 
						Type =  (Belvevik.Kotr.Model.Buffs.BuffTypes)(int)reader[1], 
						Id = (int) reader[2],
						Op = (Belvevik.Kotr.Model.Buffs.BuffOps)(int)reader[3],
						PlayerOnly = Boolean.Parse((string)reader[4]),
						Value = (double)reader[5],
						Cap = reader[6] is DBNull ? (double?)null : (double)reader[6]
					});
				}
			}
		}
		
		return buffs;
	}
	
}
