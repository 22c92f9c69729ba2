#region

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Api.Web;
using Belvevik.Kotr.Config;
using Belvevik.Kotr.Data;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Options;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Lumberjack;
using Anotar.Lumberjack;
using Json = fastJSON.JSON;

#endregion

#pragma warning disable 618
