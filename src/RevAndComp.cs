using System;
using System.Text;

namespace FastqSplitter
{
    /// <summary>
    /// Reverse complement of DNA reads.
    /// </summary>
    public static class RevAndComp
    {
        /// <summary>
        /// Reverses the read and swaps A with T and C with G. Any other character is kept as it is,
        /// so "AACGN" gives "NCGTT".
        /// </summary>
        public static string ReverseAndCompliment(string sequence)
        {
            StringBuilder sbRevComp = new StringBuilder(sequence.Length);
            for (int i = sequence.Length - 1; i >= 0; i--)
            {
                switch (sequence[i])
                {
                    case 'A':
                        sbRevComp.Append('T');
                        break;
                    case 'T':
                        sbRevComp.Append('A');
                        break;
                    case 'C':
                        sbRevComp.Append('G');
                        break;
                    case 'G':
                        sbRevComp.Append('C');
                        break;
                    default:
                        sbRevComp.Append(sequence[i]);
                        break;
                }
            }
            return sbRevComp.ToString();
        }
    }
}
