using System;
using System.Collections.Generic;

namespace Event_File_Reader_9_2
{
    /// <summary>
    /// Helpers on byte arrays and strings used by the parsers and EventRecordSet.
    /// </summary>
    static class ExtensionMethods
    {
        /// <summary>
        /// Copies length bytes from start into a new array. Throws when the range runs past the
        /// end of data.
        /// </summary>
        internal static byte[] SubArray(this byte[] data, int start, int length)
        {
            byte[] result = new byte[length];
            Array.Copy(data, start, result, 0, length);
            return result;
        }

        /// <summary>
        /// Returns every index at which pattern starts in data, overlapping matches included. An
        /// empty pattern matches nowhere.
        /// </summary>
        internal static List<int> FindSubarray(this byte[] data, byte[] pattern)
        {
            List<int> indices = new List<int>();
            if (pattern.Length == 0)
            {
                return indices;
            }

            int last = data.Length - pattern.Length;
            for (int i = Array.IndexOf(data, pattern[0]); i >= 0 && i <= last; i = Array.IndexOf(data, pattern[0], i + 1))
            {
                int j = 1;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    indices.Add(i);
                }
            }
            return indices;
        }

        /// <summary>
        /// Returns every index at which value occurs in text, compared ordinally.
        /// </summary>
        internal static List<int> AllIndexesOf(this string text, string value)
        {
            List<int> indices = new List<int>();
            for (int i = text.IndexOf(value, StringComparison.Ordinal); i >= 0; i = text.IndexOf(value, i + 1, StringComparison.Ordinal))
            {
                indices.Add(i);
            }
            return indices;
        }
    }
}
