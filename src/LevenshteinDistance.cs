using System;
using System.Linq;

namespace FastqSplitter
{
    public static class LevenshteinDistance
    {
        /// <summary>
        /// Compute the distance between two strings.
        /// </summary>
        public static int Compute(string source, string target)
        {
            // Identical strings return 0 before any length is read. Otherwise an empty string
            // costs the full length of the other one.
            if (source == target)
            {
                return 0;
            }
            if (source.Length == 0)
            {
                return target.Length;
            }
            if (target.Length == 0)
            {
                return source.Length;
            }



            // Declare the array of integers
            int[] v0 = new int[target.Length + 1];  // previous
            int[] v1 = new int[target.Length + 1];  // current

            // Initialize v0 (previous row of distances) with the distances
            // from an empty source
            for (int i = 0; i < v0.Length; i++)
            {
                v0[i] = i;
            }

            for (int i = 0; i < source.Length; i++)
            {
                // Calculate v1 (current row distances) from v0
                // First element of v1 is the deletion count
                v1[0] = i + 1;

                // Loop through the rest of the positions
                for (int j = 0; j < target.Length; j++)
                {
                    int cost = (source[i] == target[j]) ? 0 : 1;
                    // Takes the cheapest of insertion (left + 1), deletion (above + 1), and
                    // substitution or match (diagonal + cost).
                    v1[j + 1] = Math.Min(v1[j] + 1, Math.Min(v0[j + 1] + 1, v0[j] + cost));
                }

                // Now copy the v1 values into v0 for next iteration
                for (int j = 0; j < v0.Length; j++)
                {
                    v0[j] = v1[j];
                }
            }
            // After the last row, v1 holds the distance for the whole source against the whole
            // target.
            return v1[target.Length];
        }
        /// <summary>
        /// Compute the distance as a percentage of the source length
        /// </summary>
        /// <param name="source">Source text.</param>
        /// <param name="target">Target text.</param>
        /// <returns>Distance relative to the source length, in percent</returns>
        public static float LevenshteinPercentage(string source, string target)
        {
            // This is relative to the source length only. For "ACGT" vs "AGGT" the distance is 1,
            // giving 25. A longer target can push it above 100. With both strings empty it is 0/0,
            // which gives NaN.
            return ((float)Compute(source, target) / source.Length) * 100;
        }


        /// <summary>
        /// This is 100 minus LevenshteinPercentage, so 75 for the example above. It goes negative
        /// when the distance exceeds the source length.
        /// </summary>
        public static float MatchingPercentage(string source, string target)
        {
            return 100.0F - LevenshteinPercentage(source, target);
        }


    }
}
