#region

using System;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;
using Random = System.Random;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.ShrineTiles;

#endregion

namespace Belvevik.Kotr.Model {
}
