#region

using Belvevik.Kotr.Api;

#endregion

namespace Belvevik.Kotr.Model {}
