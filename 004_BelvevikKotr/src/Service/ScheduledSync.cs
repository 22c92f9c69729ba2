/*
 * Pairs a sync time with a force flag, both set at construction and read-only from outside.
 */
using Belvevik.Kotr.Utility;
using UnityEngine;

namespace Belvevik.Kotr.Service {
	public class ScheduledSync {
		public ScheduledSync(CustomDateTime time, bool force) {
			Time = time;
			Force = force;
		}

		/// <summary>
		/// Force defaults to false here.
		/// </summary>
		public ScheduledSync(CustomDateTime time) : this(time, false) { }

		public bool Force { get; private set; }

		public CustomDateTime Time { get; private set; }
	}
}
