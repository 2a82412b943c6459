/*
 * Scores positional agreement of two strings: HammingDistance returns the matching positions as a
 * percentage, HammingPercentage returns the mismatches, and MatchingPercentage returns the matches
 * again.
 */
using System;
using System.Linq;

namespace FastqSplitter
{
    public static class Hamming
    {
        public static float HammingDistance(string string1, string string2)
        {
            // Zip stops at the shorter string, so only overlapping positions are compared, but the
            // mismatch count is divided by string1's length. For example, ACGT against ACGA gives
            // 1 mismatch, which is 25%, so the result is 75.
            Func<string, string, int> hamming = (s1, s2) =>
                s1.Zip(s2, (l, r) => (l - r == 0) ? 0 : 1).Sum();

            string[] words = new string[] {string1};
            var hammingThreshold = string1.Length;
            var ordered = from w in words
                          group w by hamming(w, string2) into h
                          where h.Key <= hammingThreshold
                          orderby h.Key descending
                          select h;

            IGrouping<int,string>[] proj = ordered.ToArray();

            float hamPercentage = ((float)proj[0].Key / string1.Length) * 100;
            return (100.0F - hamPercentage);
        }
        public static float HammingPercentage(string source, string target)
        {
            // HammingDistance already gives the percentage of matching positions.
            return 100.0F - HammingDistance(source, target);
        }

        public static float MatchingPercentage(string source, string target)
        {
            return 100.0F - HammingPercentage(source, target);
        }

    }
}
