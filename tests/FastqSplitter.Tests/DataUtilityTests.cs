/*
 * Checks the file parsers and table helpers of DataUtility on small inputs. Each parser test
 * writes its input to a read-only temporary file with WriteFile, parses it, and flattens the table
 * with Rows, so Assert.Equal compares whole rows of cell values, with DBNull.Value for cells left
 * empty. The table helper tests build their input with Table instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace FastqSplitter.Tests
{
    /// <summary>
    /// Jobs 7 to 16: the file parsers and the table helpers.
    /// </summary>
    public class DataUtilityTests
    {
        /// <summary>
        /// Returns the path of a new temporary file holding exactly the given text; each call makes
        /// a new file, and no test deletes it.
        /// </summary>
        private static string WriteFile(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            // The parsers only read, so they must open files that are read-only.
            File.SetAttributes(path, FileAttributes.ReadOnly);
            return path;
        }

        /// <summary>
        /// Each row becomes its ItemArray, so an expected row is written as an object array in
        /// column order, and a missing cell must be given as DBNull.Value, not null.
        /// </summary>
        private static object[][] Rows(DataTable dt)
        {
            return dt.Rows.Cast<DataRow>().Select(row => row.ItemArray).ToArray();
        }

        /// <summary>
        /// Columns are added without a type, so they hold strings and every cell is text, unlike
        /// the int-typed table built by hand for GetColumnSums.
        /// </summary>
        private static DataTable Table(string[] columns, params object[][] rows)
        {
            DataTable dt = new DataTable("t");
            foreach (string column in columns)
                dt.Columns.Add(column);
            foreach (object[] row in rows)
                dt.Rows.Add(row);
            return dt;
        }

        [Fact]
        public void ParseFastaToDataTableJoinsWrappedLines()
        {
            DataTable dt = DataUtility.ParseFastaToDataTable(WriteFile(">r1\nACGT\nGG\n>r2\nTTA\n"), "fa");
            // Wrapped sequence lines are joined with their line breaks kept, and the header keeps
            // its '>'.
            Assert.Equal(new[] { new object[] { ">r1", "ACGT\nGG\n" }, new object[] { ">r2", "TTA\n" } }, Rows(dt));
        }

        [Fact]
        public void ParseQualToDataTableKeepsScoresAsText()
        {
            DataTable dt = DataUtility.ParseQualToDataTable(WriteFile(">r1\n40 30\n20\n>r2\n10\n"), "qual");
            // Scores stay as the raw text of the record, line breaks included, and are not turned
            // into numbers.
            Assert.Equal(new[] { new object[] { ">r1", "40 30\n20\n" }, new object[] { ">r2", "10\n" } }, Rows(dt));
        }

        [Fact]
        public void ParseFastaAndQualToDataTableGivesQualityLineForLine()
        {
            string fasta = WriteFile(">r1\nACGT\nTT\n>r2\nGA\n");
            string qual = WriteFile(">r1\n40 30 20 10\n0 41\n>r2\n33 34\n");
            DataTable dt = DataUtility.ParseFastaAndQualToDataTable(fasta, qual, "fq");
            // Each quality record is converted as in Converters: 40, 30, 20, 10 give 'I', '?',
            // '5', '+', and 33, 34 give 'B', 'C', each line staying beside its sequence line. The
            // comment column holds "+".
            Assert.Equal(new[]
            {
                new object[] { ">r1", "ACGT\nTT\n", "+", "I?5+\n!J\n" },
                new object[] { ">r2", "GA\n", "+", "BC\n" }
            }, Rows(dt));
        }

        [Fact]
        public void ParseFastQToDataTableReadsFourLineRecords()
        {
            DataTable dt = DataUtility.ParseFastQToDataTable(WriteFile("stray\n@r1\nACGT\n+\nIIII\n@r2\nGG\n+r2\n!!\n"), "fq");
            // The line before the first '@' is skipped, the header loses its '@', and the comment
            // line is kept as written, so "+r2" stays "+r2".
            Assert.Equal(new[] { new object[] { "r1", "ACGT", "+", "IIII" }, new object[] { "r2", "GG", "+r2", "!!" } }, Rows(dt));
        }

        [Fact]
        public void ParsePacBioFastQToDataTableAddsSeqdef()
        {
            DataTable dt = DataUtility.ParsePacBioFastQToDataTable(WriteFile("@m1/27/ccs/0_9\nACGT\n+\nIIII\n"), "pb");
            // Besides the four FASTQ columns, the header up to its last '/' goes into a fifth
            // column, here "m1/27/ccs", and two more columns start empty.
            Assert.Equal(new[] { new object[] { "m1/27/ccs/0_9", "ACGT", "+", "IIII", "m1/27/ccs", DBNull.Value, DBNull.Value } }, Rows(dt));
            // A header with only two '/'-separated parts is expected to throw
            // IndexOutOfRangeException.
            Assert.Throws<IndexOutOfRangeException>(() => DataUtility.ParsePacBioFastQToDataTable(WriteFile("@m1/27\nACGT\n+\nIIII\n"), "pb"));
        }

        [Fact]
        public void ParseTabFilesNameColumnsFromFieldsOrHeader()
        {
            var fields = new List<string> { "a", "b", "c" };
            string tab = WriteFile("1\t2\t\n3\n\n");
            DataSet ds = new DataSet();
            DataUtility.ParseTabFileToDataSet(ref ds, tab, "t", fields);
            // With fields a, b, c, the trailing empty field of "1\t2\t" and the fields missing
            // from "3" become DBNull, and the blank last line adds no row.
            Assert.Equal(new[] { new object[] { "1", "2", DBNull.Value }, new object[] { "3", DBNull.Value, DBNull.Value } }, Rows(ds.Tables["t"]));
            // The DataTable variant, with its header flag false, gives the same rows as the
            // DataSet variant.
            Assert.Equal(Rows(ds.Tables["t"]), Rows(DataUtility.ParseTabFileToDataTable(tab, "t", fields, false)));

            // With the header flag true and no fields, the first line names the columns, and its
            // trailing empty name adds no column.
            DataTable dt = DataUtility.ParseTabFileToDataTable(WriteFile("x\ty\t\n1\t2\n"), "t", null, true);
            Assert.Equal(new[] { "x", "y" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { new object[] { "1", "2" } }, Rows(dt));

            // A line with more fields than there are names is expected to throw.
            Assert.Throws<IndexOutOfRangeException>(() => DataUtility.ParseTabFileToDataSet(ref ds, WriteFile("1\t2\t3\t4\n"), "u", fields));
        }

        [Fact]
        public void ParseAnalysisTabFileDecodesTheHeaderAndSkipsNoHits()
        {
            DataTable dt = DataUtility.ParseAnalysisTabFileToDataTable(WriteFile("16rRNA\tclasss\tA&amp;B\t\nr1\tNo Hits Found\t\nr2\tc\t3\n"), "an");
            // The first header cell becomes "Taxonomy", "classs" becomes "class", "&amp;" is
            // decoded to "&", and the trailing tab adds no column.
            Assert.Equal(new[] { "Taxonomy", "class", "A&B" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The row whose second field is "No Hits Found" is dropped.
            Assert.Equal(new[] { new object[] { "r2", "c", "3" } }, Rows(dt));
        }

        [Fact]
        public void ParseValueListToDataSetSkipsEmptyValuesAndKeepsAnExistingTable()
        {
            DataSet ds = new DataSet();
            var fields = new List<string> { "a", "b", "c" };
            DataUtility.ParseValueListToDataSet(ref ds, "v", fields, new[] { new List<string> { "1", "", "2" }, new List<string> { "3", "4", "5" } });
            DataUtility.ParseValueListToDataSet(ref ds, "v", fields, new[] { new List<string> { "9" } });
            // Empty values are skipped, not stored, so "1", "", "2" fills a and b. The second call
            // names a table that already exists and is expected to add nothing, so "9" appears
            // nowhere.
            Assert.Equal(new[] { new object[] { "1", "2", DBNull.Value }, new object[] { "3", "4", "5" } }, Rows(ds.Tables["v"]));
        }

        [Fact]
        public void TransposeDataTableSwapsRowsAndColumns()
        {
            DataTable dt = DataUtility.TransposeDataTable(Table(new[] { "id", "x", "y" }, new object[] { "r1", "1", "2" }, new object[] { "r2", "3", "4" }), "Key");
            // The first column's values become the column names after "Key", and each other column
            // becomes a row headed by its old name.
            Assert.Equal(new[] { "Key", "r1", "r2" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(new[] { new object[] { "x", "1", "3" }, new object[] { "y", "2", "4" } }, Rows(dt));
        }

        [Fact]
        public void GetDataTableCountCountsRowsOrDistinctValues()
        {
            DataTable dt = Table(new[] { "kind", "grp" }, new object[] { "a", "A" }, new object[] { "a", "A" }, new object[] { "a", "B" }, new object[] { "b", "C" });
            // A filter counts the matching rows (3), and an empty filter counts all 4. With a
            // column name, it counts the distinct values of that column among the matching rows,
            // so A and B give 2.
            Assert.Equal(3, DataUtility.GetDataTableCount(dt, "kind = 'a'"));
            Assert.Equal(4, DataUtility.GetDataTableCount(dt, ""));
            Assert.Equal(2, DataUtility.GetDataTableCount(dt, "grp", "kind = 'a'"));
        }

        [Fact]
        public void GetDataTableSumTotalsParsableCells()
        {
            DataTable dt = Table(new[] { "id", "n", "m" }, new object[] { "x", "3", "1.5" }, new object[] { "y", "n/a", "2" }, new object[] { "x", "4", "" });
            // Cells that do not parse are skipped: n gives 3 + 4 = 7 without "n/a", and column 2
            // gives 1.5 + 2 = 3.5 without the empty cell.
            Assert.Equal(7, DataUtility.GetDataTableSum(dt, "n", "int"));
            Assert.Equal(3.5f, DataUtility.GetDataTableSum(dt, 2, "float"));
            // Only rows whose id is "x" count, summing column 1: 3 + 4 = 7.
            Assert.Equal(7, DataUtility.GetDataTableSum(dt, "id", "x", 1));

            DataTable ints = new DataTable();
            ints.Columns.Add("id");
            ints.Columns.Add("a", typeof(int));
            ints.Columns.Add("b", typeof(int));
            ints.Rows.Add("x", 2, 5);
            ints.Rows.Add("y", 10, 20);
            // Adds a and b of the matching row, 10 + 20 = 30; with no matching row the result is
            // 0.
            Assert.Equal(30, DataUtility.GetColumnSums(ints, "id = 'y'", 1));
            Assert.Equal(0, DataUtility.GetColumnSums(ints, "id = 'z'", 1));
        }
    }
}
