/*
 * Holds achievement identifiers for Android and iOS. FromJson returns null unless the node is a
 * JSON object. Within an object each key is optional, and a missing key leaves that identifier
 * null rather than causing a failure.
 */
using System;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
	public class AchievementPlatformSpec
	{
	    public AchievementPlatformSpec(string android, string ios)
	    {
	        Android = android;
	        Ios = ios;
	    }

        public string Android { get; set; }

        public string Ios { get; set; }

        public static AchievementPlatformSpec FromJson(JsonNode json)
	    {
	        if (json.type == JsonNode.Type.OBJECT)
	        {
                string android = null;
	            string ios = null;

                if(json.HasField("android"))
	                android = json["android"].str;

                if(json.HasField("ios"))
	                ios = json["ios"].str;

                return new AchievementPlatformSpec(android, ios);
	        }

	        return null;
	    }
	}   
}
