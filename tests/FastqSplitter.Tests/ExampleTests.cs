/*
 * Runs the example program on a two-read FASTQ file with the primer GGACTRCN and captures what it
 * writes to the console.
 */
using System;
using System.IO;
using Xunit;

namespace FastqSplitter.Tests
{
    /// <summary>
    /// Job 17: the example trims a FASTQ file of a primer given with IUPAC codes.
    /// </summary>
    public class ExampleTests
    {
        [Fact]
        public void ExampleTrimsEachReadOfTheExpandedPrimer()
        {
            string fastq = Path.GetTempFileName();
            File.WriteAllText(fastq, "@r1\nCCCGGACTACATTTT\n+\nABCDEFGHIJKLMNO\n@r2\nAGGACTGCAGG\n+\nIIIIIIIII!!\n");
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                FastqSplitter.Example.Program.Main(new[] { fastq, "GGACTRCN" });
            }
            finally
            {
                // Restored in finally so that a failed run does not leave Console.Out pointing at
                // the StringWriter for later tests.
                Console.SetOut(console);
            }
            // r1 holds GGACTACA at index 3 and keeps TTTT with LMNO. r2 holds GGACTGCA at index 1
            // and keeps GG with "!!".
            Assert.Equal("@r1\nTTTT\n+\nLMNO\n@r2\nGG\n+\n!!\n", output.ToString());
        }
    }
}
