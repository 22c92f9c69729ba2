/*
 * Defines the callback for a service reply: body, headers, an error string and extra values.
 */
#region

using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

#endregion

namespace Belvevik.Kotr.Service {
    public delegate void ResponseHandlerDelegate(string responseBody, Dictionary<string, string> responseHeaders, string errors, params object[] values);
}
