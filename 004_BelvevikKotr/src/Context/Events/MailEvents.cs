using Belvevik.Kotr.Api;
using Belvevik.RoboPuppy;
namespace Belvevik.Kotr.Context.Events { }
