/*
 * Lets code behind ICoroutineStarter run coroutines and record timings through a Unity
 * MonoBehaviour.
 */
using UnityEngine;
using System.Collections;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility.CrossPlatform;

namespace Belvevik.Shared.Utility.CrossPlatform
{
	public class CrossPlatformCoroutineStarter : MonoBehaviour, ICoroutineStarter 
	{
		public CrossPlatformCoroutineStarter() {}

		#region ICoroutineStarter implementation
		/// <summary>
		/// Hides MonoBehaviour's StartCoroutine and returns void, so the Coroutine handle is
		/// discarded.
		/// </summary>
		public new void StartCoroutine (IEnumerator enumerator)
		{
			base.StartCoroutine(enumerator);
		}

		public void AddTiming(string name) {
			ClientSingleton.AddTiming(name);
		}
		#endregion
	}
}
