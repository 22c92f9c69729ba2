/*
 * Names one animation clip and its ordered list of frame names. FromJson reads these from a JSON
 * object whose frames array holds objects, each with a name.
 */
#define DEBUG
using System.Collections;
using UnityEngine;
using Belvevik.Shared.Utility;

public class ClipConfig
{
	public ClipConfig(string name, string[] frames)
	{
		Name = name;
		Frames = frames;
	}

	public string Name { get; protected set; }
	public string[] Frames { get; protected set; }

	public static ClipConfig FromJson(JsonNode json)
	{
		string name = json.GetField("name").str;
		Utilities.Assert(json.HasField("frames"));
		string[] frameNames;
		ArrayList frames = json.GetField("frames").list;
		frameNames = new string[frames.Count];
		int i = 0;
		// Frame names keep the array's order, so frame i of the clip is frames[i].
		foreach(JsonNode frame in frames)
		{
			frameNames[i] = frame.GetField("name").str;
			i++;
		}
		return new ClipConfig(name, frameNames);
	}
}
