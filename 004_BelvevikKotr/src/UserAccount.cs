#region

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Model.Updaters;
using Belvevik.Kotr.Options;
using Belvevik.Kotr.Platform.Ws;
using EvvaVia.ZipUtility;
using RngDigitAccountApi;
using UnityEngine;
using Lumberjack;
using Anotar.Lumberjack;

#endregion
