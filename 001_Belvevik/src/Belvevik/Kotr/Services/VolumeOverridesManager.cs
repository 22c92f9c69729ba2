/*
 * Holds per-sound volume overrides, keyed by sound name and read from JSON.
 */
using System;
using System.Collections.Generic;

using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;

namespace Belvevik.Kotr.Services
{
	public class VolumeOverridesManager
	{
		protected Dictionary<string, float> _volumes;

		public VolumeOverridesManager (Dictionary<string, float> volumes)
		{
			_volumes = volumes;
		}

		/// <summary>
		/// Returns the same dictionary the constructor received, not a copy.
		/// </summary>
		public Dictionary<string, float> Volumes {
			get { return _volumes; }	
		}

		public static VolumeOverridesManager FromJson(JsonNode json){
			
			// Expects a "volumes" array. In each element, the first key is the sound name and that
			// key's numeric value is its volume. A repeated name makes Dictionary.Add throw
			// ArgumentException.
			JsonNode volumesJsonArray = json.GetField ("volumes");
			Utilities.Assert (volumesJsonArray.type == JsonNode.Type.ARRAY);
			Dictionary<string, float> overrides = new Dictionary<string, float> ();

			for (int i = 0; i < volumesJsonArray.list.Count; i++) {
				JsonNode volumeJson = volumesJsonArray [i];
				string soundName = (string)volumeJson.keys [0];
				overrides.Add (soundName, (float)volumeJson.GetField (soundName).n);
			}

			return new VolumeOverridesManager (overrides);
		}
	}
}
