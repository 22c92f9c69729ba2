namespace Belvevik.Kotr.Model.WorldMap {
    /// <summary>
    /// A tile coordinate on the world map. Two points with the same X and Y are equal, so points
    /// can be looked up in lists, sets and dictionaries and compared with ==.
    /// </summary>
    public class MapPoint {

        public MapPoint(int x, int y) {
            X = x;
            Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }

        /// <summary>
        /// Reads a point written as {"x":..,"y":..}.
        /// </summary>
        public static MapPoint FromJson(JsonNode json) {
            return new MapPoint(json["x"].i, json["y"].i);
        }

        public JsonNode ToJson() {
            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            json.AddField("x", X);
            json.AddField("y", Y);
            return json;
        }

        public override bool Equals(object obj) {
            MapPoint other = obj as MapPoint;
            return (object)other != null && other.X == X && other.Y == Y;
        }

        public override int GetHashCode() {
            return (X * 397) ^ Y;
        }

        public static bool operator ==(MapPoint a, MapPoint b) {
            if ((object)a == null) {
                return (object)b == null;
            }
            return a.Equals(b);
        }

        public static bool operator !=(MapPoint a, MapPoint b) {
            return !(a == b);
        }

        public override string ToString() {
            return string.Format("({0}, {1})", X, Y);
        }

        /// <summary>
        /// The coordinates as shown to the player, for example "X: 12  Y: -4".
        /// </summary>
        public string ToFancyString() {
            return string.Format("X: {0}  Y: {1}", X, Y);
        }
    }
}
