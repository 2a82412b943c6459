using System;

namespace FastqSplitter
{
    /// <summary>
    /// Settings shared by the trimming helpers.
    /// </summary>
    public static class GlobalValues
    {
        /// <summary>
        /// How many positions a near primer match may differ in.
        /// </summary>
        public static int primerDiffThreshold = 2;
    }
}
