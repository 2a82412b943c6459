using System;
using System.Text;

namespace FastqSplitter
{
    /// <summary>
    /// Conversions between quality formats.
    /// </summary>
    public static class Converters
    {
        /// <summary>
        /// Turns the text of one .qual record, Phred scores separated by spaces, into Sanger FASTQ
        /// quality characters (score + 33). The line breaks stay where they are, so the result has
        /// the same line structure as the sequence beside it: "40 30 20 10\n0 41\n" gives
        /// "I?5+\n!J\n".
        /// </summary>
        public static string ConvertFaQualToFastqQuality(string faQual)
        {
            StringBuilder sbQual = new StringBuilder();
            string[] lines = faQual.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                    sbQual.Append(Environment.NewLine);

                foreach (string score in lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    sbQual.Append((char)(int.Parse(score) + 33));
                }
            }
            return sbQual.ToString();
        }
    }
}
