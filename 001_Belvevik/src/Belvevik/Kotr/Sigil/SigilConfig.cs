namespace Belvevik.Kotr.Sigil
{
    /// <summary>
    /// A whole sigil: its layers, and the string form the server stores for it.
    /// </summary>
    public class SigilConfig
    {
        public SigilLayerConfig Shape = new SigilLayerConfig();
        public SigilLayerConfig Pattern1 = new SigilLayerConfig();
        public SigilLayerConfig Pattern2 = new SigilLayerConfig();
        public SigilLayerConfig Icon1 = new SigilLayerConfig();
        public SigilLayerConfig Icon2 = new SigilLayerConfig();
        public SigilLayerConfig Icon3 = new SigilLayerConfig();
        public SigilLayerConfig Material = new SigilLayerConfig();
        public string ConfigAsString = string.Empty;

        /// <summary>
        /// The string form of the sigil a player has before choosing one: a shape and colour picked
        /// from the user id, so each player starts with a steady sigil of their own.
        /// </summary>
        public static string GenerateDefaultSigil(string userId)
        {
            int hash = 0;
            foreach (char c in userId ?? string.Empty)
            {
                hash = (hash * 31 + c) & 0x7fffffff;
            }

            SigilConfig config = new SigilConfig();
            config.Shape.SpriteName = string.Format("s_{0:000}", hash % 8 + 1);
            config.Shape.Color = new UnityEngine.Color((hash % 255) / 255f, ((hash / 255) % 255) / 255f, ((hash / 65025) % 255) / 255f, 1f);
            config.Material.SpriteName = "o_002";
            return SigilConfigConverter.SigilConfig2String(config);
        }
    }
}
