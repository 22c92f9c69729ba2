/*
 * Pairs a dev and a live AchievementPlatformSpec. FromJson returns null for a non-object node. The
 * dev and live keys are each optional, and each one that is present is parsed by
 * AchievementPlatformSpec.FromJson, which itself yields null when the value is not an object.
 */
using System;
using Belvevik.Kotr.Utility;

namespace Belvevik.Kotr.Model
{
	public class AchievementSpec
	{
	    public AchievementSpec(AchievementPlatformSpec dev, AchievementPlatformSpec live)
	    {
	        Dev = dev;
	        Live = live;
	    }

        public AchievementPlatformSpec Dev { get; set; }

        public AchievementPlatformSpec Live { get; set; }

        public static AchievementSpec FromJson(JsonNode json)
        {
	        if (json.type == JsonNode.Type.OBJECT)
	        {
                AchievementPlatformSpec dev = null;
                AchievementPlatformSpec live = null;

                if(json.HasField("dev"))
                    dev = AchievementPlatformSpec.FromJson(json["dev"]);

                if(json.HasField("live"))
                    live = AchievementPlatformSpec.FromJson(json["live"]);

                return new AchievementSpec(dev, live);
	        }

	        return null;
	    }
	}   
}
