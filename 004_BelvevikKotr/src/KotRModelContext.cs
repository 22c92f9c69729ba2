#region

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;

#endregion

#pragma warning disable 618
