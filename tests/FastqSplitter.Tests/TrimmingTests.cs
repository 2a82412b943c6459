/*
 * Checks IUPAC expansion, front trimming of barcode, linker and primer, and the three overloads of
 * reverse primer removal, all with the one primer GGACTACA. AssertAllOverloadsKeep sends one read
 * through the StringBuilder, Sequence and string overloads and checks that each keeps the same
 * bases, so a read test covers all three unless told otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

namespace FastqSplitter.Tests
{
    /// <summary>
    /// Jobs 4 to 6: IUPAC expansion, and barcode, linker and reverse primer trimming.
    /// </summary>
    public class TrimmingTests
    {
        private static readonly List<string> Primers = new List<string> { "GGACTACA" };

        /// <summary>
        /// Quality defaults to one 'I' per base, so the kept quality is as many 'I's as kept bases.
        /// </summary>
        private static Sequence Read(string data, string quality = null)
        {
            return new Sequence { SeqHeader = "@r", SeqData = data, SeqComment = "+", SeqQuality = quality ?? new string('I', data.Length) };
        }

        /// <summary>
        /// The bases that each reverse primer overload keeps of one read, with how many lines the
        /// StringBuilder overload appended.
        /// </summary>
        private static void AssertAllOverloadsKeep(string read, string kept, bool stringOverloadToo = true)
        {
            // The StringBuilder overload appends header, bases, comment and quality, each ending
            // in "\n", so splitting gives an empty last item.
            string[] lines = Removal.RemoveReversePrimer(Read(read), Primers, new StringBuilder()).ToString().Split('\n');
            Assert.Equal(new[] { "@r", kept, "+", new string('I', kept.Length), "" }, lines);
            Assert.Equal(kept, Removal.RemoveReversePrimer(Read(read), Primers).SeqData);
            if (stringOverloadToo)
                Assert.Equal(kept, Removal.RemoveReversePrimer(read, new string('I', read.Length), Primers, false).Item1);
        }

        [Fact]
        public void BuildReplacementSequencesExpandsEveryCode()
        {
            var cleanup = new SequenceCleanup();
            // R gives A or G and N gives A, C, G or T, so ARN yields 2 × 4 = 8 strings, with
            // earlier codes varying slowest.
            Assert.Equal(new[] { "AAA", "AAC", "AAG", "AAT", "AGA", "AGC", "AGG", "AGT" }, cleanup.BuildReplacementSequences("ARN"));
            Assert.Equal(new[] { "ACGT" }, cleanup.BuildReplacementSequences("ACGT"));
            // A lowercase base yields an empty list.
            Assert.Empty(cleanup.BuildReplacementSequences("ACgT"));
        }

        [Fact]
        public void RemoveBCLinkerPrimerTrimsTheFront()
        {
            var seq = new Sequence { SeqData = "AAAACCCGGGTTT", SeqQuality = "abcdefghijklm", Barcode = "AAAAC" };
            // 4 plus 3 bases are cut, 7 in all, from the front of both bases and quality; with the
            // second flag false only the 4 go.
            Assert.Equal(Tuple.Create("GGGTTT", "hijklm"), Removal.RemoveBCLinkerPrimer(seq, true, true, 4, 3));
            Assert.Equal(Tuple.Create("CCCGGGTTT", "efghijklm"), Removal.RemoveBCLinkerPrimer(seq, true, false, 4, 3));
            // Keeping the barcode: the Sequence overload finds the primer by the barcode's length,
            // the string overload by bcLen.
            Assert.Equal(Tuple.Create("AAAACGGTTT", "abcdeijklm"), Removal.RemoveBCLinkerPrimer(seq, false, true, 4, 3));
            // Keeps the first 4, cuts the 3 after them ("CCC"), and keeps the rest.
            Assert.Equal(Tuple.Create("AAAAGGGTTT", "abcdhijklm"), Removal.RemoveBCLinkerPrimer(seq.SeqData, seq.SeqQuality, false, true, 4, 3));
            // With both flags false nothing is cut.
            Assert.Equal(Tuple.Create("AAAACCCGGGTTT", "abcdefghijklm"), Removal.RemoveBCLinkerPrimer(seq.SeqData, seq.SeqQuality, false, false, 4, 3));
        }

        [Fact]
        public void RemoveReversePrimerCutsJustAfterThePrimer()
        {
            AssertAllOverloadsKeep("CCCCCGGACTACATTTTCCCCAAAAGGGG", "TTTTCCCCAAAAGGGG");
            // Quality is cut at the same index, 10, and the third item reports that a primer was
            // cut.
            Assert.Equal(Tuple.Create("TTTT", "5678", true), Removal.RemoveReversePrimer("CCGGACTACATTTT", "abcdefghij5678", Primers, false));
        }

        [Fact]
        public void RemoveReversePrimerPrefersAnExactHitOverAnEarlierNearHit()
        {
            // The first eight bases, GGACTAGG, differ from the primer in two positions, but the
            // exact copy at index 10 sets the cut.
            AssertAllOverloadsKeep("GGACTAGGTTGGACTACACCCCCCCCCC", "CCCCCCCCCC");
        }

        [Fact]
        public void RemoveReversePrimerCutsNearHitsWithinTheThresholdOnly()
        {
            Assert.Equal(2, GlobalValues.primerDiffThreshold);
            // GGACTAGG differs in two positions, within the threshold of 2, so it is cut. GGACTTGG
            // differs in three, and that read stays whole.
            AssertAllOverloadsKeep("CCCCGGACTAGGAAAAAAAAAAAA", "AAAAAAAAAAAA");
            AssertAllOverloadsKeep("CCCCGGACTTGGAAAAAAAAAAAA", "CCCCGGACTTGGAAAAAAAAAAAA");
        }

        [Fact]
        public void RemoveReversePrimerFindsThePrimerOnTheLastShiftedPass()
        {
            // The primer starts at index 26 of a 50-base read; the string overload is not checked
            // for this read.
            AssertAllOverloadsKeep(new string('C', 26) + "GGACTACATTTTCCCCAAAAGGGG", "TTTTCCCCAAAAGGGG", false);
        }

        [Fact]
        public void RemoveReversePrimerLeavesAReadWithoutPrimerAsItIs()
        {
            AssertAllOverloadsKeep(new string('A', 30), new string('A', 30));
            // Seven bases longer than the primer: no shifted pass may get a read as short as it.
            AssertAllOverloadsKeep(new string('A', 15), new string('A', 15));
            // The third item is false when no primer was cut.
            Assert.False(Removal.RemoveReversePrimer(new string('A', 15), new string('I', 15), Primers, false).Item3);
        }

        [Fact]
        public void RemoveReversePrimerKeepsQualityWithItsBasesOnTheReverseComplement()
        {
            // With the last argument true, TGTAGTCC, the reverse complement of GGACTACA, is found
            // at index 12, and the bases before it are kept with their qualities. Without such a
            // copy, the read and quality come back unchanged with false.
            Assert.Equal(Tuple.Create("ACGTACGTAAAA", "ABCDEFGHIJKL", true),
                Removal.RemoveReversePrimer("ACGTACGTAAAATGTAGTCCTT", "ABCDEFGHIJKLMNOPQRSTUV", Primers, true));
            Assert.Equal(Tuple.Create("ACGTACGTAAAACCCCCCCC", "ABCDEFGHIJKLMNOPQRST", false),
                Removal.RemoveReversePrimer("ACGTACGTAAAACCCCCCCC", "ABCDEFGHIJKLMNOPQRST", Primers, true));
            Assert.Equal("NCGTT", RevAndComp.ReverseAndCompliment("AACGN"));
        }
    }
}
