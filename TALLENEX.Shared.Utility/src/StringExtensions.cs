/*
 * Adds string helpers for splitting without empty parts, replacing several characters at once,
 * replacing substrings under a chosen StringComparison, and a Contains that takes a comparison.
 */
using System;
using System.Linq;

namespace TALLENEX.Shared.Utility
{
    public static class StringExtensions
    {
        public static string[] SplitWithoutEmptyElements(this string val, char seperator)
        {
            // "a,,b," split on ',' gives "a" and "b": empty pieces from adjacent, leading or
            // trailing separators are filtered out.
            var splitArray = val.Split(seperator);
            return splitArray.Where(tmpstring => tmpstring.Length > 0).ToArray();
        }

        public static string Replace(this string val, char[] oldChars, char newChar)
        {
            string retVal = val;
            // Each listed character becomes newChar in turn: "a-b_c" with '-' and '_' replaced by
            // ' ' gives "a b c".
            foreach (char item in oldChars)
            {
                retVal = retVal.Replace(item, newChar);
            }
            return retVal;
        }

        public static string Replace(this string value, string oldValue, string newValue, StringComparison comparison)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            int previousIndex = 0;
            // Each search restarts just after the previous match, so replaced text is never
            // rescanned: "aXbx" with "x" to "y" under OrdinalIgnoreCase gives "ayby".
            for (int index = value.IndexOf(oldValue, comparison); index != -1; index = value.IndexOf(oldValue, index, comparison))
            {
                sb.Append(value.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                index += oldValue.Length;

                previousIndex = index;
            }
            // Appends whatever follows the last match, or the whole string when nothing matched.
            sb.Append(value.Substring(previousIndex));

            return sb.ToString();
        }

        public static bool Contains(this String str, String substring, StringComparison comp)
        {
            if (substring == null)
                throw new ArgumentNullException("substring", "substring cannot be null.");
            else if (!Enum.IsDefined(typeof(StringComparison), comp))
                throw new ArgumentException("comp is not a member of StringComparison", "comp");

            // "Hello" contains "LL" under OrdinalIgnoreCase but not under Ordinal.
            return str.IndexOf(substring, comp) >= 0;
        }
    }
}
