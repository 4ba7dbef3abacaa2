/*
 * Extension helpers for strings and vectors.
 */
using System.Linq;
using UnityEngine;

namespace RENDABEX.i4MEETING.Utility
{
    public static class RENDABEXUtilityExtensions
    {
        /// <summary>
        /// Keeps letters, digits, '_', '-' and '.'.
        /// </summary>
        public static string RemoveSpecialCharacters(this string text)
        {
            if (text == null)
            {
                return null;
            }
            // char.IsLetterOrDigit accepts any Unicode letter, so "Ä b/c.txt" becomes "Äbc.txt".
            return new string(text.Where(c => char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.').ToArray());
        }

        /// <summary>
        /// Math.Round rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
        /// </summary>
        public static Vector3 Round(this Vector3 vector, int digits)
        {
            return new Vector3((float)System.Math.Round(vector.x, digits), (float)System.Math.Round(vector.y, digits), (float)System.Math.Round(vector.z, digits));
        }
    }
}
