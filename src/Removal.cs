/*
 * Trims barcode, linker-primer and reverse-primer bases from the front of reads, cutting the
 * quality string by the same amount so the two stay aligned. RemoveBCLinkerPrimer cuts fixed
 * lengths. The RemoveReversePrimer overloads scan up to the first 20 start offsets of a read for a
 * reverse primer, first for an exact match with every primer, then allowing up to
 * GlobalValues.primerDiffThreshold mismatching characters. They keep the bases after the match in
 * the string searched. When both searches fail, the two Sequence overloads shift the read one base
 * at a time, up to seven times, through the tuple-returning overload, which calls
 * TestForExactMatch and TestForFuzzyMatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FastqSplitter
{
    public static class Removal
    {
        /// <summary>
        /// Returns the read and quality with fixed-length prefixes removed. With remBC, the first
        /// bcLen characters go, then lpLen more when remLP is set. With only remLP, a barcode
        /// prefix of length seq.Barcode.Length (not bcLen) is kept and the lpLen characters after
        /// it are removed: data "AAAACCGGTTT" with a 4-base barcode and lpLen 3 gives "AAAA" +
        /// "GTTT". Substring throws when the read is shorter than the cut.
        /// </summary>
        public static Tuple<string, string> RemoveBCLinkerPrimer(Sequence seq, bool remBC, bool remLP, int bcLen, int lpLen)
        {
            //trim off barcodes and primer
            string barcodeTrim = null;
            string linkerPrimerTrim = null;

            string barcodeQualityTrim = null;
            string linkerPrimerQualityTrim = null;

            Tuple<string, string> returnSequences = null;

            if (remBC)
            {
                barcodeTrim = seq.SeqData.Substring(bcLen);
                barcodeQualityTrim = seq.SeqQuality.Substring(bcLen);

                if (remLP)
                {
                    returnSequences = Tuple.Create(barcodeTrim.Substring(lpLen), barcodeQualityTrim.Substring(lpLen));
                }
                else
                {
                    returnSequences = Tuple.Create(barcodeTrim, barcodeQualityTrim);
                }
            }
            else
            {
                barcodeTrim = seq.SeqData;
                barcodeQualityTrim = seq.SeqQuality;

                if (remLP)
                {
                    linkerPrimerTrim = seq.SeqData.Substring(0, seq.Barcode.Length) + seq.SeqData.Substring(seq.Barcode.Length + lpLen);
                    linkerPrimerQualityTrim = seq.SeqQuality.Substring(0, seq.Barcode.Length) + seq.SeqQuality.Substring(seq.Barcode.Length + lpLen);
                    returnSequences = Tuple.Create(linkerPrimerTrim, linkerPrimerQualityTrim);
                }
                else
                {
                    returnSequences = Tuple.Create(barcodeTrim, barcodeQualityTrim);
                }
            }

            return returnSequences;
        }

        /// <summary>
        /// Same cuts on plain strings; here the barcode prefix kept in the remLP-only case is bcLen
        /// long.
        /// </summary>
        public static Tuple<string, string> RemoveBCLinkerPrimer(string sequence, string quality, bool remBC, bool remLP, int bcLen, int lpLen)
        {
            //trim off barcodes and primer
            string barcodeTrim = null;
            string linkerPrimerTrim = null;

            string barcodeQualityTrim = null;
            string linkerPrimerQualityTrim = null;

            Tuple<string, string> returnSequences = null;

            if (remBC)
            {
                barcodeTrim = sequence.Substring(bcLen);
                barcodeQualityTrim = quality.Substring(bcLen);

                if (remLP)
                {
                    returnSequences = Tuple.Create(barcodeTrim.Substring(lpLen), barcodeQualityTrim.Substring(lpLen));
                }
                else
                {
                    returnSequences = Tuple.Create(barcodeTrim, barcodeQualityTrim);
                }
            }
            else
            {
                barcodeTrim = sequence;
                barcodeQualityTrim = quality;

                if (remLP)
                {
                    linkerPrimerTrim = sequence.Substring(0, bcLen) + sequence.Substring(bcLen + lpLen);
                    linkerPrimerQualityTrim = quality.Substring(0, bcLen) + quality.Substring(bcLen + lpLen);
                    returnSequences = Tuple.Create(linkerPrimerTrim, linkerPrimerQualityTrim);
                }
                else
                {
                    returnSequences = Tuple.Create(barcodeTrim, barcodeQualityTrim);
                }
            }

            return returnSequences;
        }

        //trim off reverse primers if there
        public static StringBuilder RemoveReversePrimer(Sequence Seq, List<string> reversePrimerList, StringBuilder sbSeq)
        {
            // All primers are taken to share the first primer's length, since the scan range and
            // the cut point both come from revPrimSize. Appends one four-line record to sbSeq,
            // each line ending in "\n", and returns sbSeq.
            int revPrimSize = reversePrimerList[0].Length;
            int resetSize;

            // resetSize is the number of start offsets scanned, capped at 20. A 50-base read with
            // a 15-base primer scans offsets 0 to 19; a 30-base read scans offsets 0 to 14.
            if (Seq.SeqData.Length > revPrimSize + 20)
            {
                resetSize = 20;
            }
            else
            {
                resetSize = Seq.SeqData.Length - revPrimSize;
            }

            bool bFound = false;
            if (Seq.SeqData.Length > revPrimSize)
            {
                foreach (string revPrimer in reversePrimerList)
                {
                    for (int i = 0; i < resetSize; i++)
                    {
                        //test for exact match first
                        string skimmer = Seq.SeqData.Substring(i, revPrimer.Length);
                        // On a hit the record keeps only the bases after the primer. For a match
                        // at offset 3 with a 15-base primer, data and quality both start at index
                        // 18.
                        if (skimmer == revPrimer)
                        {
                            sbSeq.Append(Seq.SeqHeader + "\n");
                            sbSeq.Append(Seq.SeqData.Substring(i + revPrimSize) + "\n");
                            sbSeq.Append(Seq.SeqComment + "\n");
                            sbSeq.Append(Seq.SeqQuality.Substring(i + revPrimSize) + "\n");
                            bFound = true;
                            break;
                        }
                        if (bFound)
                            break;
                    }
                    if (bFound)
                        break;
                }

                //this is now only a valuable strategy for high quality reads
                //but is pretty fast.
                if (!bFound)
                {
                    // The fuzzy pass reuses the same offsets and accepts a window whose mismatch
                    // count against the primer is at most GlobalValues.primerDiffThreshold. The
                    // first primer and offset that pass win.
                    foreach (string revPrimer in reversePrimerList)
                    {
                        for (int i = 0; i < resetSize; i++)
                        {
                            //test for near match then sliding window
                            if (ArrayDifference.ArrayDiffCount(Seq.SeqData.Substring(i, revPrimSize), revPrimer) <= GlobalValues.primerDiffThreshold)
                            {
                                sbSeq.Append(Seq.SeqHeader + "\n");
                                sbSeq.Append(Seq.SeqData.Substring(i + revPrimSize) + "\n");
                                sbSeq.Append(Seq.SeqComment + "\n");
                                sbSeq.Append(Seq.SeqQuality.Substring(i + revPrimSize) + "\n");
                                bFound = true;
                                break;
                            }
                        }
                        if (bFound)
                            break;
                    }
                }
            }

            //go to reverse primers moving +-5 bases off.  common issue with illumina sequencing
            if (!bFound)
            {
                // The fallback starts from the whole read, since nothing was cut above.
                string seqString = Seq.SeqData;
                string qualString = Seq.SeqQuality;
                int i = 0;
                // The last pass must still hand on a read longer than the primer.
                if (seqString.Length > revPrimSize + 7)
                {
                    while (i <= 6 && !bFound)
                    {
                        i++;
                        // Each pass drops one leading base from the current strings and runs the
                        // exact and fuzzy searches again. On a miss the tuple overload hands back
                        // the shortened strings, so pass k searches from original offset k. At
                        // most seven passes run.
                        var baseDump = RemoveReversePrimer(seqString.Substring(1), qualString.Substring(1), reversePrimerList, false);
                        seqString = baseDump.Item1;
                        qualString = baseDump.Item2;
                        bFound = baseDump.Item3;
                    }

                    // One record, the read cut after the primer, once a pass has found it.
                    if (bFound)
                    {
                        sbSeq.Append(Seq.SeqHeader + "\n");
                        sbSeq.Append(seqString + "\n");
                        sbSeq.Append(Seq.SeqComment + "\n");
                        sbSeq.Append(qualString + "\n");
                    }
                }
            }

            if (!bFound)
            {
                // No cut succeeded, so the read goes out unchanged. This also covers reads no
                // longer than the primer, which skip every search.
                sbSeq.Append(Seq.SeqHeader + "\n");
                sbSeq.Append(Seq.SeqData + "\n");
                sbSeq.Append(Seq.SeqComment + "\n");
                sbSeq.Append(Seq.SeqQuality + "\n");
            }

            return sbSeq;

        }

        /// <summary>
        /// Same search order as the StringBuilder overload. Instead of formatting a record, it
        /// writes the trimmed strings into Seq.SeqData and Seq.SeqQuality and returns Seq. Here the
        /// cut uses the matched primer's own length.
        /// </summary>
        public static Sequence RemoveReversePrimer(Sequence Seq, List<string> reversePrimerList)
        {
            int resetSize;
            int revPrimSize = reversePrimerList[0].Length;

            bool bFound = false;

            string seqString = Seq.SeqData;
            string qualString = Seq.SeqQuality;

            if (seqString.Length > revPrimSize + 20)
            {
                resetSize = 20;
            }
            else
            {
                resetSize = seqString.Length - revPrimSize;
            }

            if (seqString.Length > revPrimSize)
            {
                foreach (string revPrimer in reversePrimerList)
                {
                    for (int i = 0; i < resetSize; i++)
                    {
                        //test for exact match first
                        string skimmer = Seq.SeqData.Substring(i, revPrimer.Length);
                        if (skimmer == revPrimer)
                        {
                            // Data and quality are cut at the same index, so they stay aligned.
                            seqString = seqString.Substring(revPrimer.Length + i);
                            qualString = qualString.Substring(revPrimer.Length + i);
                            bFound = true;
                            break;
                        }
                    }
                    if (bFound)
                        break;
                }

                //this is now only a valuable strategy for high quality reads
                //but is pretty fast.
                if (!bFound)
                {
                    foreach (string revPrimer in reversePrimerList)
                    {
                        for (int i = 0; i < resetSize; i++)
                        {
                            //test for near match then sliding window
                            if (ArrayDifference.ArrayDiffCount(Seq.SeqData.Substring(i, revPrimer.Length), revPrimer) <= GlobalValues.primerDiffThreshold)
                            {
                                seqString = seqString.Substring(revPrimer.Length + i);
                                qualString = qualString.Substring(revPrimer.Length + i);
                                bFound = true;
                                break;
                            }
                        }
                        if (bFound)
                            break;
                    }
                }
            }

            // The shift fallback works on copies, so after seven misses Seq keeps its untrimmed
            // strings. The revPrimSize + 7 guard keeps every shortened copy longer than the
            // primer; for a shorter input the tuple overload returns null.
            if (!bFound)
            {
                string seqString1 = seqString;
                string qualString1 = qualString;

                int i = 0;
                if (seqString1.Length > revPrimSize + 7)
                {
                    // The shifted result is copied back after a hit on any pass, the seventh
                    // included.
                    while (i <= 6 && !bFound)
                    {
                        i++;
                        var baseDump = RemoveReversePrimer(seqString1.Substring(1), qualString1.Substring(1), reversePrimerList, false);
                        seqString1 = baseDump.Item1;
                        qualString1 = baseDump.Item2;
                        bFound = baseDump.Item3;
                    }
                    if (bFound)
                    {
                        seqString = seqString1;
                        qualString = qualString1;
                    }
                }
            }

            // When nothing matched, these are still the original strings.
            Seq.SeqData = seqString;
            Seq.SeqQuality = qualString;
            return Seq;
        }

        /// <summary>
        /// Cuts after the first primer found in sequence, trying exact matches before near matches.
        /// With revandcomp, the sequence is reverse-complemented for the search and the kept part
        /// is flipped back, while the quality string loses the same bases from its end. Reads no
        /// longer than the primer return null.
        /// </summary>
        public static Tuple<string, string, bool> RemoveReversePrimer(string sequence, string quality, List<string> reversePrimerList, bool revandcomp)
        {
            int revPrimSize = reversePrimerList[0].Length;

            if (revandcomp)
                sequence = RevAndComp.ReverseAndCompliment(sequence);

            string returnSeq;
            string returnQual;

            Tuple<string, string, bool> returnTup = null;

            if (sequence.Length > revPrimSize)
            {
                // Both tests are called with their own revAndComp flag set to false, since any
                // reverse-complementing has already been done here. Item2 is the index just past
                // the matched primer.
                var test = TestForExactMatch(sequence, reversePrimerList, false);
                if (test.Item1 == true)
                {
                    returnSeq = sequence.Substring(test.Item2);
                    // The quality string loses the same bases as the sequence, so it stays aligned
                    // with it.
                    returnQual = revandcomp ? quality.Substring(0, quality.Length - test.Item2) : quality.Substring(test.Item2);
                    if (revandcomp)
                        returnSeq = RevAndComp.ReverseAndCompliment(returnSeq);
                    returnTup = Tuple.Create(returnSeq, returnQual, test.Item1);
                }
                else
                {
                    test = TestForFuzzyMatch(sequence, reversePrimerList, false);
                    if (test.Item1 == true)
                    {
                        returnSeq = sequence.Substring(test.Item2);
                        returnQual = revandcomp ? quality.Substring(0, quality.Length - test.Item2) : quality.Substring(test.Item2);
                        if (revandcomp)
                            returnSeq = RevAndComp.ReverseAndCompliment(returnSeq);
                        returnTup = Tuple.Create(returnSeq, returnQual, test.Item1);
                    }
                    else
                    {
                        // On a miss, the searched string is passed back through
                        // ReverseAndCompliment when revandcomp is set, and the quality is returned
                        // untouched.
                        returnTup = Tuple.Create(revandcomp ? RevAndComp.ReverseAndCompliment(sequence) : sequence, quality, false);
                    }

                }
            }

            return returnTup;
        }

        /// <summary>
        /// Scans offsets 0 to resetSize - 1 for an exact copy of any primer, taking primers in list
        /// order. Returns (true, cut index) for the first hit, or (false, 0). In forward mode the
        /// cut index is the offset plus the first primer's length: a hit at offset 2 with 20-base
        /// primers gives 22.
        /// </summary>
        private static Tuple<bool, int> TestForExactMatch(string sequence, List<string> lstRevPrimers, bool revAndComp)
        {
            Tuple<bool, int> tupRetVal = null;

            int resetSize;

            int revPrimSize = lstRevPrimers[0].Length;
            bool bFound = false;

            string revSeq;
            string skimmer;
            int returnIndex;

            if (sequence.Length > revPrimSize + 20)
            {
                resetSize = 20;
            }
            else
            {
                resetSize = sequence.Length - revPrimSize;
            }

            int i;
            if (revAndComp)
            {
                foreach (string revPrimer in lstRevPrimers)
                {
                    for (i = 0; i < resetSize; i++)
                    {
                        // In reverse mode, windows are read from the reverse complement, counting
                        // back from its end. With a 30-base sequence and a 10-base primer, offset
                        // 0 checks revSeq[20..29], and the returned index 20 is where the match
                        // starts in revSeq. revSeq is rebuilt on every iteration.
                        revSeq = RevAndComp.ReverseAndCompliment(sequence);
                        returnIndex = sequence.Length - (i + revPrimer.Length);

                        skimmer = revSeq.Substring(returnIndex, revPrimer.Length);

                        if (skimmer == revPrimer)
                        {
                            bFound = true;

                            tupRetVal = Tuple.Create(bFound, returnIndex);
                            break;
                        }
                    }
                    if (bFound)
                        break;
                }
                if (!bFound)
                    tupRetVal = Tuple.Create(false, 0);
            }
            else
            {
                foreach (string revPrimer in lstRevPrimers)
                {
                    for (i = 0; i < resetSize; i++)
                    {
                        skimmer = sequence.Substring(i, revPrimer.Length);

                        if (skimmer == revPrimer)
                        {
                            bFound = true;
                            tupRetVal = Tuple.Create(bFound, i + revPrimSize);
                            break;
                        }
                    }
                    if (bFound)
                        break;
                }
                if (!bFound)
                    tupRetVal = Tuple.Create(false, 0);
            }

            return tupRetVal;
        }

        /// <summary>
        /// Same scan as TestForExactMatch, but a window passes when ArrayDiffCount finds at most
        /// GlobalValues.primerDiffThreshold mismatching characters. Windows always have the first
        /// primer's length, and ArrayDiffCount reads that many positions of each primer, so no
        /// primer may be shorter than the first.
        /// </summary>
        private static Tuple<bool, int> TestForFuzzyMatch(string sequence, List<string> lstRevPrimers, bool revAndComp)
        {
            Tuple<bool, int> tupRetVal = null;

            int resetSize;

            int revPrimSize = lstRevPrimers[0].Length;
            bool bFound = false;

            string revSeq;
            string skimmer;
            int returnIndex;

            if (sequence.Length > revPrimSize + 20)
            {
                resetSize = 20;
            }
            else
            {
                resetSize = sequence.Length - revPrimSize;
            }

            int i;
            if (revAndComp)
            {
                //test for near match then sliding window
                foreach (string revPrimer in lstRevPrimers)
                {
                    for (i = 0; i < resetSize; i++)
                    {
                        revSeq = RevAndComp.ReverseAndCompliment(sequence);
                        returnIndex = sequence.Length - (i + revPrimer.Length);

                        skimmer = revSeq.Substring(returnIndex, revPrimSize);

                        if (ArrayDifference.ArrayDiffCount(skimmer, revPrimer) <= GlobalValues.primerDiffThreshold)
                        {
                            bFound = true;

                            tupRetVal = Tuple.Create(bFound, returnIndex);
                            break;
                        }
                    }
                    if (bFound)
                        break;
                }
                if (!bFound)
                    tupRetVal = Tuple.Create(bFound, 0);
            }
            else
            {
                //test for near match then sliding window
                foreach (string revPrimer in lstRevPrimers)
                {
                    for (i = 0; i < resetSize; i++)
                    {
                        skimmer = sequence.Substring(i, revPrimSize);

                        if (ArrayDifference.ArrayDiffCount(skimmer, revPrimer) <= GlobalValues.primerDiffThreshold)
                        {
                            bFound = true;
                            // The cut index adds revPrimSize to the offset. With a threshold of 2,
                            // the window "ACGTT" matches the primer "ACCTA", which differs in two
                            // positions.
                            tupRetVal = Tuple.Create(bFound, i + revPrimSize);
                            break;
                        }
                    }
                    if (bFound)
                        break;
                }
                if (!bFound)
                    tupRetVal = Tuple.Create(bFound, 0);
            }

            return tupRetVal;
        }

    }
}
