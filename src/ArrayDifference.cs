using System;

namespace FastqSplitter
{
    /// <summary>
    /// Counts position-by-position differences between equal-length strings.
    /// </summary>
    public static class ArrayDifference
    {
        /// <summary>
        /// Count character differences of Arrays.  Comparison is char by char.
        /// </summary>
        /// <param name="string1">Original string to compare</param>
        /// <param name="string2">Second string to compare to</param>
        /// <returns></returns>
        public static int  ArrayDiffCount(string string1, string string2)
        {
            int vDiffCount = 0;

            char[] seq1 = string1.ToCharArray();
            char[] seq2 = string2.ToCharArray();

            // Every position of string1 is compared. string2 must be at least as long, or seq2[i]
            // throws.
            for (int i = 0; i < seq1.Length; i++)
            {
                if (seq1[i] != seq2[i])
                    vDiffCount++;
            }
            return vDiffCount;
        }

        /// <summary>
        /// Percentage of which Arrays are different from original.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static float ArrayPercentage(string source, string target)
        {
            return ((float)ArrayDiffCount(source, target) / source.Length) * 100;
        }

        /// <summary>
        /// Percentage of which Arrays are the same as original.
        /// </summary>
        /// <param name="source">Original string to compare</param>
        /// <param name="target">Second string to compare to</param>
        /// <returns></returns>
        public static float MatchingPercentage(string source, string target)
        {
            return 100.0f - ArrayPercentage(source, target);
        }
    }
}
