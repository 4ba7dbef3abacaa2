// Stand-in for the game engine's small helpers: Random (pseudo-random numbers with the engine's
// ranges) and ColorUtility (HTML colour strings), both doing the real work.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random rng = new System.Random();
        private static readonly object gate = new object();

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value
        {
            get
            {
                lock (gate)
                    return (float)(rng.Next(0, 0x1000001) / (double)0x1000000);
            }
        }

        /// <summary>An integer in [minInclusive, maxExclusive); minInclusive when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
                return minInclusive;
            lock (gate)
                return rng.Next(minInclusive, maxExclusive);
        }

        /// <summary>A number between the two, both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>An opaque colour of random hue, saturation and value.</summary>
        public static Color ColorHSV()
        {
            float h = value, s = value, v = value, a = 1f;
            // Hue sectors of 60 degrees.
            float h6 = Mathf.Repeat(h, 1f) * 6f;
            int sector = Math.Min((int)h6, 5);
            float f = h6 - sector, p = v * (1f - s), q = v * (1f - s * f), t = v * (1f - s * (1f - f));
            return sector switch
            {
                0 => new Color(v, t, p, a),
                1 => new Color(q, v, p, a),
                2 => new Color(p, v, t, a),
                3 => new Color(p, q, v, a),
                4 => new Color(t, p, v, a),
                _ => new Color(v, p, q, a)
            };
        }
    }

    public static class ColorUtility
    {
        private static readonly Dictionary<string, uint> named = new Dictionary<string, uint>
        {
            { "red", 0xff0000 }, { "cyan", 0x00ffff }, { "blue", 0x0000ff }, { "darkblue", 0x0000a0 }, { "lightblue", 0xadd8e6 },
            { "purple", 0x800080 }, { "yellow", 0xffff00 }, { "lime", 0x00ff00 }, { "fuchsia", 0xff00ff }, { "white", 0xffffff },
            { "silver", 0xc0c0c0 }, { "grey", 0x808080 }, { "black", 0x000000 }, { "orange", 0xffa500 }, { "brown", 0xa52a2a },
            { "maroon", 0x800000 }, { "green", 0x008000 }, { "olive", 0x808000 }, { "navy", 0x000080 }, { "teal", 0x008080 },
            { "aqua", 0x00ffff }, { "magenta", 0xff00ff }
        };

        /// <summary>Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name; false (and clear black) otherwise.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 0f);
            if (string.IsNullOrEmpty(htmlString))
                return false;
            string s = htmlString.Trim();
            if (s[0] != '#')
            {
                if (!named.TryGetValue(s.ToLowerInvariant(), out uint rgb))
                    return false;
                color = new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
                return true;
            }
            string hex = s.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = new char[hex.Length * 2];
                for (int i = 0; i < hex.Length; i++)
                    expanded[2 * i] = expanded[2 * i + 1] = hex[i];
                hex = new string(expanded);
            }
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint v))
                return false;
            if (hex.Length == 6)
                v = (v << 8) | 0xff;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}
