using System;
using System.Drawing;
using System.Globalization;

namespace TALLENEX.Shared.Utility
{
    public static class ColorHelper
    {
        /// <summary>
        /// Reads the text that Color.ToString writes: "Color [Red]" for a named colour,
        /// "Color [A=255, R=10, G=20, B=30]" otherwise and "Color [Empty]" for Color.Empty.
        /// </summary>
        public static Color StringToColor(string text)
        {
            string inner = text.Trim();
            if (inner.StartsWith("Color [") && inner.EndsWith("]"))
            {
                inner = inner.Substring(7, inner.Length - 8);
            }

            if (inner.Contains("="))
            {
                int a = 255, r = 0, g = 0, b = 0;
                foreach (string part in inner.Split(','))
                {
                    string[] nameValue = part.Split('=');
                    int value = int.Parse(nameValue[1].Trim(), CultureInfo.InvariantCulture);
                    switch (nameValue[0].Trim())
                    {
                        case "A": a = value; break;
                        case "R": r = value; break;
                        case "G": g = value; break;
                        case "B": b = value; break;
                    }
                }
                return Color.FromArgb(a, r, g, b);
            }

            if (inner == "Empty")
            {
                return Color.Empty;
            }

            return Color.FromName(inner);
        }

        /// <summary>
        /// Brightness as the eye sees it, from 0 (black) to 255 (white); green weighs most and
        /// blue least.
        /// </summary>
        public static int PerceivedBrightness(Color color)
        {
            return (int)Math.Sqrt(color.R * color.R * 0.299 + color.G * color.G * 0.587 + color.B * color.B * 0.114);
        }
    }
}
