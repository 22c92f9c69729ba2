/*
 * Turns JSON nodes into error records that hold a code and a type. listFromJson walks a node's
 * list and keeps only the entries that fromJson accepts, so a null or list-less node gives an
 * empty list, not null.
 */
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
	public class KOTRError
	{
		public KOTRError(int code, string type)
		{
			Code = code;
			Type = type;
		}

		public int Code { get; private set; }
		public string Type { get; private set; }

		public static KOTRError fromJson(JsonNode json)
		{
			// The cast to object forces a reference null check. A node missing either "code" or
			// "type" gives null, which listFromJson then drops.
			if ((object)json != null && json.HasField("code") && json.HasField("type"))
			{
				KOTRError error = new KOTRError(json.GetField("code").i, json.GetField("type").str);
				return error;
			}
			return null;
		}

		public static List<KOTRError> listFromJson(JsonNode json)
		{
			List<KOTRError> errors = new List<KOTRError>();
			if ((object)json != null && json.list != null)
			{
				foreach (JsonNode item in json.list)
				{
					KOTRError error = fromJson(item);
					if (error != null)
					{
						errors.Add(error);
					}
				}
			}
			return errors;
		}
	}
}
