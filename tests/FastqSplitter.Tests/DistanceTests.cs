/*
 * Checks the three distance measures on four-base strings that differ in one position, and
 * Levenshtein also on strings of other lengths and on empty strings. One differing base of four
 * gives a count of 1, a differing percentage of 25 and a matching percentage of 75.
 */
using System;
using Xunit;

namespace FastqSplitter.Tests
{
    /// <summary>
    /// Jobs 1 to 3: the distance measures.
    /// </summary>
    public class DistanceTests
    {
        [Fact]
        public void ArrayDifferenceCountsTheLastPosition()
        {
            // ACGT and ACGA differ only in the last base, so the count must reach the final index.
            Assert.Equal(1, ArrayDifference.ArrayDiffCount("ACGT", "ACGA"));
            Assert.Equal(25f, ArrayDifference.ArrayPercentage("ACGT", "ACGA"));
            Assert.Equal(75f, ArrayDifference.MatchingPercentage("ACGT", "ACGA"));
        }

        [Fact]
        public void HammingGivesPercentagesOfMatchingAndDifferingPositions()
        {
            // HammingDistance is expected to give 75, the same value as MatchingPercentage.
            Assert.Equal(75f, Hamming.HammingDistance("ACGT", "ACGA"));
            Assert.Equal(25f, Hamming.HammingPercentage("ACGT", "ACGA"));
            Assert.Equal(75f, Hamming.MatchingPercentage("ACGT", "ACGA"));
        }

        [Fact]
        public void LevenshteinCountsEditsAndPercentages()
        {
            Assert.Equal(1, LevenshteinDistance.Compute("ACGT", "AGGT"));
            Assert.Equal(25f, LevenshteinDistance.LevenshteinPercentage("ACGT", "AGGT"));
            Assert.Equal(75f, LevenshteinDistance.MatchingPercentage("ACGT", "AGGT"));
        }

        [Fact]
        public void LevenshteinCountsInsertionsDeletionsAndEmptyStrings()
        {
            // One deletion, then two insertions; from or to an empty string, the count is the
            // other string's length.
            Assert.Equal(1, LevenshteinDistance.Compute("ACGT", "AGT"));
            Assert.Equal(2, LevenshteinDistance.Compute("AC", "ACGG"));
            Assert.Equal(3, LevenshteinDistance.Compute("", "ACG"));
            Assert.Equal(2, LevenshteinDistance.Compute("AC", ""));
            Assert.Equal(0, LevenshteinDistance.Compute("ACG", "ACG"));
        }
    }
}
