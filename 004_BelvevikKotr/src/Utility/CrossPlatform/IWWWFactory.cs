/*
 * Abstracts the Unity cache wait and cached asset downloads checked by version and CRC.
 */
using System.Collections;
using UnityEngine;

namespace Belvevik.Kotr.Utility.CrossPlatform
{
    public interface IWWWFactory
    {
        IEnumerator WaitUntilCacheReady();

        WWW LoadFromCacheOrDownload(string url, int version, uint crc);
    }
}
