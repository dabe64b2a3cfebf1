/*
 * Small helpers for weld marking: reversing a string character by character and converting degrees
 * to radians.
 */
using System;
using System.Text;

namespace TALLENEX.Applications.StruWalker.Controls.WeldMarking
{
    internal static class StringUtilites
    {
        /// <summary>
        /// The characters in reverse order.
        /// </summary>
        internal static string ReverseString(string text)
        {
            // A null text throws when its Length is read.
            var builder = new StringBuilder(text.Length);
            for (int i = text.Length - 1; i >= 0; i--)
            {
                builder.Append(text[i]);
            }
            return builder.ToString();
        }
    }

    internal static class MathUtility
    {
        internal static double DegreesToRadians(double degrees)
        {
            // For example, 90 degrees gives π/2, about 1.5708.
            return degrees * Math.PI / 180.0;
        }
    }
}
