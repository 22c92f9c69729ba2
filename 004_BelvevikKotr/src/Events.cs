#region

using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Context.Events.Info;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Buffs;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.ResourceTiles;
using Belvevik.Kotr.Model.ShrineTiles;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.ResourceTiles.Events;
using Belvevik.Kotr.Service;
using Belvevik.RoboPuppy;
using UnityEngine;
using Event = Belvevik.RoboPuppy.Event;


#endregion
