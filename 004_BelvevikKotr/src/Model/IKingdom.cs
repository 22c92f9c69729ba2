#region

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Model.Updaters;

#endregion

namespace Belvevik.Kotr.Model {
}
