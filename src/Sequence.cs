using System;

namespace FastqSplitter
{
    /// <summary>
    /// One FASTQ read: its header, bases, comment line and quality string, and the barcode that
    /// leads the read.
    /// </summary>
    public class Sequence
    {
        public string SeqHeader { get; set; }
        public string SeqData { get; set; }
        public string SeqComment { get; set; }
        public string SeqQuality { get; set; }
        public string Barcode { get; set; }
    }
}
