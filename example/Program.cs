using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace FastqSplitter.Example
{
    /// <summary>
    /// Trims the reads of a FASTQ file of a reverse primer that may hold IUPAC codes, and writes
    /// the trimmed FASTQ to standard output. Arguments: the FASTQ file, then the primer.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            DataTable reads = DataUtility.ParseFastQToDataTable(args[0], "reads");
            List<string> primers = new SequenceCleanup().BuildReplacementSequences(args[1]);
            StringBuilder sbSeq = new StringBuilder();

            foreach (DataRow row in reads.Rows)
            {
                Sequence seq = new Sequence();
                // The parser drops the '@' of the header, so it is put back here.
                seq.SeqHeader = "@" + row["header"];
                seq.SeqData = (string)row["seq"];
                seq.SeqComment = (string)row["comment"];
                seq.SeqQuality = (string)row["qual"];
                Removal.RemoveReversePrimer(seq, primers, sbSeq);
            }

            Console.Write(sbSeq.ToString());
        }
    }
}
