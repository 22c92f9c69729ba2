#region

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Buffs;

#endregion

namespace Belvevik.Kotr.Model {
}
