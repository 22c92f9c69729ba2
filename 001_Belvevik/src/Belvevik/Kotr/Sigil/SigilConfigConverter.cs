/*
 * Converts a sigil to and from its delimited string. Both directions walk the same seven-layer
 * array from Layers, so a group's position in the string decides which layer it fills. F and P
 * both use the invariant culture, so a decimal comma can never clash with the ',' field separator.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Belvevik.Kotr.Sigil
{
    /// <summary>
    /// Turns a sigil into the string the server stores and back: one "sprite,r,g,b,a,x,y" group per
    /// layer, layers joined by ';' in the order shape, pattern 1, pattern 2, icon 1-3, material.
    /// </summary>
    public static class SigilConfigConverter
    {
        public static string SigilConfig2String(SigilConfig config)
        {
            List<string> layers = new List<string>();
            foreach (SigilLayerConfig layer in Layers(config))
            {
                // Each value keeps at most three decimals, so r = 0.50196 is written "0.502" and 1
                // is written "1"; parsing back gives 0.502, not the first value.
                layers.Add(string.Join(",", new string[] { layer.SpriteName, F(layer.Color.r), F(layer.Color.g), F(layer.Color.b), F(layer.Color.a), F(layer.Offset.x), F(layer.Offset.y) }));
            }
            return string.Join(";", layers.ToArray());
        }

        /// <summary>
        /// Layers missing from the string keep their defaults.
        /// </summary>
        public static SigilConfig StringToSigilConfig(string configString)
        {
            SigilConfig config = new SigilConfig();
            string[] layers = (configString ?? string.Empty).Split(';');
            SigilLayerConfig[] targets = Layers(config);
            // Groups past the seventh are ignored. An empty or null string splits into one empty
            // group, which is skipped, so every layer keeps its defaults.
            for (int i = 0; i < layers.Length && i < targets.Length; i++)
            {
                string[] parts = layers[i].Split(',');
                // A group with fewer than seven fields leaves its layer at the defaults, and
                // fields past the seventh are ignored. A non-numeric field makes float.Parse
                // throw, and nothing here catches it.
                if (parts.Length < 7)
                {
                    continue;
                }
                targets[i].SpriteName = parts[0];
                targets[i].Color = new Color(P(parts[1]), P(parts[2]), P(parts[3]), P(parts[4]));
                targets[i].Offset = new Vector2(P(parts[5]), P(parts[6]));
            }
            // The input is kept as given, null included, rather than being rebuilt from the parsed
            // layers.
            config.ConfigAsString = configString;
            return config;
        }

        static SigilLayerConfig[] Layers(SigilConfig c)
        {
            // This order is the wire order; changing it remaps every stored string in both
            // directions.
            return new SigilLayerConfig[] { c.Shape, c.Pattern1, c.Pattern2, c.Icon1, c.Icon2, c.Icon3, c.Material };
        }

        static string F(float f)
        {
            return f.ToString("0.###", CultureInfo.InvariantCulture);
        }

        static float P(string s)
        {
            return float.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
