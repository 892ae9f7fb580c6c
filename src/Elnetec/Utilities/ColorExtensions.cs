/*
 * Converts between Color32 and six-digit RGB hex strings. Both directions ignore alpha: ColorToHex
 * omits it and HexToColor always returns 255.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Elnetec.Utilities
{
    public static class ColorExtensions
    {
        public static string ColorToHex(this Color32 color)
        {
            // Two uppercase hex digits per channel, no '#'. For example, (255, 128, 0) gives
            // "FF8000".
            return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        }

        // https://stackoverflow.com/questions/8550167/convert-hexadecimal-color-to-system-drawing-color
        public static Color32 HexToColor(this string hex)
        {
            // Every '#' is removed, so "#FF8000" and "FF8000" parse alike. Characters after the
            // sixth are ignored.
            hex = hex.Replace("#", string.Empty);
            byte r = 0, g = 0, b = 0;

            try
            {
                r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
                g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
                b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            }
            catch (Exception e)
            {
                // On failure, channels parsed before the error keep their values and the rest stay
                // 0. For example, "FF80" yields (255, 128, 0, 255) plus a logged error.
                Debug.LogError("Unable to parse color string: " + hex + ", error: " + e.Message);
            }

            return new Color32(r, g, b, 255);
        }
    }
}
