/*
 * Abstracts starting a coroutine and recording a named timing entry.
 */
using System.Collections;

namespace Belvevik.Kotr.Utility.CrossPlatform
{
    public interface ICoroutineStarter
    {
        void StartCoroutine(IEnumerator routine);
        void AddTiming(string name);
    }
}
