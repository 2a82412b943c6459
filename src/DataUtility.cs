/*
 * Loads sequence, quality and tab-separated files into ADO.NET DataTables, and counts or sums
 * values in those tables. The FASTA, quality and FASTQ parsers each read a file line by line. They
 * gather the lines between header lines into StringBuilders and emit one row per record. The tab
 * parsers build columns from a field list or a header line and fill cells by position. The
 * counting and summing helpers filter rows with DataTable.Select expressions or a field value, and
 * parse cells from their text, skipping cells that do not parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;

namespace FastqSplitter
{
    public static class DataUtility
    {

        /// <summary>
        /// Counts distinct values of groupField among the rows that match the Select filter
        /// expression criteria. For matching rows with groupField values A, A and B, the result is
        /// 2.
        /// </summary>
        public static int GetDataTableCount(DataTable dt, string groupField, string criteria)
        {
            return dt.Select(criteria).GroupBy(x => x[groupField]).Count();
        }

        /// <summary>
        /// Number of rows that match the filter expression criteria, with no grouping.
        /// </summary>
        public static int GetDataTableCount(DataTable dt, string criteria)
        {
            return dt.Select(criteria).Count();
        }

        /// <summary>
        /// Sums one column, found by name, reading each cell as text. numType "int" parses with
        /// int.TryParse and returns a boxed int; any other value parses with float.TryParse and
        /// returns a boxed float. Cells that fail to parse add nothing, including DBNull, whose
        /// text is an empty string, so a column of "2", "x", "5" sums to 7. An empty table returns
        /// 0 of the chosen type.
        /// </summary>
        public static object GetDataTableSum(DataTable dt, string colName, string numType)
        {
            int iValue = 0;
            int iReturnValue;
            float fValue = 0.0F;
            float fReturnValue;
            string sValue = "";

            // IndexOf gives -1 for an unknown column name, and ItemArray[-1] then throws as soon
            // as the table has a row.
            int cIndex = dt.Columns.IndexOf(colName);

            foreach (DataRow row in dt.Rows)
            {
                sValue = row.ItemArray[cIndex].ToString();

                if (numType == "int")
                {
                    if (int.TryParse(sValue, out iReturnValue))
                    {
                        iValue += iReturnValue;
                    }
                }
                else
                {
                    if (float.TryParse(sValue, out fReturnValue))
                    {
                        fValue += fReturnValue;
                    }
                }
            }

            if (numType == "int")
            {
                return iValue;
            }
            else
            {
                return fValue;
            }
        }

        /// <summary>
        /// Same sum as the name-based overload, with the column picked by zero-based position.
        /// </summary>
        public static object GetDataTableSum(DataTable dt, int colIndex, string numType)
        {
            int iValue = 0;
            int iReturnValue;
            float fValue = 0.0F;
            float fReturnValue;
            string sValue = "";

            foreach (DataRow row in dt.Rows)
            {
                sValue = row.ItemArray[colIndex].ToString();

                if (numType == "int")
                {
                    if (int.TryParse(sValue, out iReturnValue))
                    {
                        iValue += iReturnValue;
                    }
                }
                else
                {
                    if (float.TryParse(sValue, out fReturnValue))
                    {
                        fValue += fReturnValue;
                    }
                }
            }

            if (numType == "int")
            {
                return iValue;
            }
            else
            {
                return fValue;
            }
        }

        /// <summary>
        /// Adds every int-parsable cell from startColumn to the last column, over all rows whose
        /// string column field equals value. For a matching row "S1", "3", "x", "4" with
        /// startColumn 1, the total is 3 + 4 = 7. Field&lt;string&gt; throws if field names a
        /// column that does not hold strings.
        /// </summary>
        public static int GetDataTableSum(DataTable dt, string field, string value, int startColumn)
        {
            int vTot = 0;
            int testInt;
            string testString = "";

            // Cast turns the untyped row collection into DataRow so that LINQ Where can filter it.
            // A DBNull field reads as null and so never matches a non-null value.
            foreach (DataRow row in dt.Rows.Cast<DataRow>().Where(row => row.Field<string>(field) == value))
            {
                for (int i = startColumn; i < row.ItemArray.Length; i++)
                {
                    testString = row.ItemArray[i].ToString();
                    if (int.TryParse(testString, out testInt))
                    {
                        vTot += testInt;
                    }
                }
            }

            return vTot;
        }

        /// <summary>
        /// Adds up the values in columns startCol to the last, taken only from the first row that
        /// matches criteria; later matching rows are ignored. Field&lt;int&gt; reads each cell as
        /// int, so a column of another type or a DBNull cell throws.
        /// </summary>
        public static int GetColumnSums(DataTable dt, string criteria, int startCol)
        {
            int vColRowSum = 0;
            for (int i = startCol; i < dt.Columns.Count; i++)
            {
                // When no row matches, nothing is added. The Select filter runs again for every
                // column.
                vColRowSum += dt.Select(criteria).FirstOrDefault()?.Field<int>(i) ?? 0;
            }
            return vColRowSum;
        }

        /// <summary>
        /// Reads a FASTA file and its quality file in step, one line from each per pass. Builds one
        /// row per record: header, sequence, a fixed "+" comment, and the quality text converted by
        /// Converters.ConvertFaQualToFastqQuality. A line counts as a header only when it starts
        /// with "&gt;" and reads the same in both files after trimming. Every other line pair,
        /// header-like or not, is appended to the record's buffers, so the two files must list the
        /// same records in the same line layout.
        /// </summary>
        public static DataTable ParseFastaAndQualToDataTable(string fastaFile, string qualFile, string tableName)
        {
            DataTable dt = new DataTable(tableName);
            dt.Columns.Add("header", typeof(String)); //metadata/taxa and metrics
            dt.Columns.Add("sequence", typeof(String));
            dt.Columns.Add("comment", typeof(String));
            dt.Columns.Add("qual", typeof(String));

            FileStream fileStreamSeq = new FileStream(fastaFile, FileMode.Open, FileAccess.Read);
            BufferedStream bufferedStreamSeq = new BufferedStream(fileStreamSeq);
            StreamReader readerSeq = new StreamReader(bufferedStreamSeq);

            FileStream fileStreamQual = new FileStream(qualFile, FileMode.Open, FileAccess.Read);
            BufferedStream bufferedStreamQual = new BufferedStream(fileStreamQual);
            StreamReader readerQual = new StreamReader(bufferedStreamQual);

            string seqLine;
            string qualLine;

            string header = null;
            bool bFirst = true;

            StringBuilder sbSeq = new StringBuilder();
            StringBuilder sbQual = new StringBuilder();

            while (!readerSeq.EndOfStream)
            {
                if ((seqLine = readerSeq.ReadLine()) != null)
                {
                    // When the quality file ends first, ReadLine gives null and the FASTA line is
                    // dropped without being buffered.
                    if ((qualLine = readerQual.ReadLine()) != null)
                    {
                        // Trailing tabs and line-break characters are cut before the header test
                        // and before buffering.
                        seqLine = seqLine.TrimEnd('\t', '\r', '\n');
                        qualLine = qualLine.TrimEnd('\t', '\r', '\n');

                        if ((seqLine.StartsWith(">")) && (seqLine == qualLine))
                        {
                            // bFirst stays true until the first data line is buffered. Headers
                            // seen before any data only replace the pending header and emit no
                            // row; after that, each header closes the current record.
                            if (bFirst)
                            {
                                header = seqLine;
                            }
                            else
                            {
                                DataRow row = dt.NewRow();
                                // The buffers hold every data line followed by
                                // Environment.NewLine. A sequence wrapped over three lines is
                                // therefore stored with a line break after each of its three
                                // parts.
                                row.ItemArray = new object[] { header, sbSeq.ToString(), "+", Converters.ConvertFaQualToFastqQuality(sbQual.ToString()) };

                                dt.Rows.Add(row);

                                sbSeq.Clear();
                                sbQual.Clear();

                                header = seqLine;
                            }
                        }
                        else
                        {
                            sbSeq.Append(seqLine + Environment.NewLine);
                            sbQual.Append(qualLine + Environment.NewLine);
                            bFirst = false;
                        }
                    }

                }
            }

            // The last record has no header after it, so it is written here. This row is added
            // even when the files hold no records, built from a null header and an empty sequence.
            DataRow finalRow = dt.NewRow();
            List<Object> values = new List<object>();

            values.Add(header);
            values.Add(sbSeq.ToString());
            values.Add("+");
            values.Add(Converters.ConvertFaQualToFastqQuality(sbQual.ToString()));

            finalRow.ItemArray = values.ToArray();

            dt.Rows.Add(finalRow);
            sbSeq.Clear();
            sbQual.Clear();

            readerSeq.Close();
            readerQual.Close();

            bufferedStreamSeq.Close();
            bufferedStreamQual.Close();

            fileStreamSeq.Close();
            fileStreamQual.Close();

            return dt;
        }

        /// <summary>
        /// Single-file form of the FASTA parser: one row per record, holding the header line with
        /// its "&gt;" and the sequence lines, each followed by Environment.NewLine. Header and
        /// buffering rules match ParseFastaAndQualToDataTable, including the final row that is
        /// added even for an empty file.
        /// </summary>
        public static DataTable ParseFastaToDataTable(string fastaFile, string tableName)
        {
            DataTable dt = new DataTable(tableName);
            dt.Columns.Add("header", typeof(String)); //metadata/taxa and metrics
            dt.Columns.Add("sequence", typeof(String));

            FileStream fileStream = new FileStream(fastaFile, FileMode.Open, FileAccess.Read);
            BufferedStream bufferedStream = new BufferedStream(fileStream);
            StreamReader reader = new StreamReader(bufferedStream);

            string line;
            string header = null;
            bool bFirst = true;
            StringBuilder sb = new StringBuilder();

            while (!reader.EndOfStream)
            {
                if ((line = reader.ReadLine()) != null)
                {
                    line = line.TrimEnd('\t', '\r', '\n');

                    if (line.StartsWith(">"))
                    {
                        if (bFirst)
                        {
                            header = line;
                        }
                        else
                        {
                            DataRow row = dt.NewRow();
                            row.ItemArray = new object[] { header, sb.ToString() };

                            dt.Rows.Add(row);

                            sb.Clear();
                            header = line;
                        }
                    }
                    else
                    {
                        sb.Append(line + Environment.NewLine);
                        bFirst = false;
                    }
                }
            }

            DataRow finalRow = dt.NewRow();
            List<Object> values = new List<object>();

            values.Add(header);
            values.Add(sb.ToString());

            finalRow.ItemArray = values.ToArray();

            dt.Rows.Add(finalRow);
            sb.Clear();

            reader.Close();

            bufferedStream.Close();

            fileStream.Close();

            return dt;
        }

        /// <summary>
        /// Parses a quality file alone into header and quality rows by the same rules, keeping the
        /// score lines as text without conversion.
        /// </summary>
        public static DataTable ParseQualToDataTable(string qualFile, string tableName)
        {
            DataTable dt = new DataTable(tableName);
            dt.Columns.Add("header", typeof(String)); //metadata/taxa and metrics
            dt.Columns.Add("qual", typeof(String));

            FileStream fileStreamQual = new FileStream(qualFile, FileMode.Open, FileAccess.Read);
            BufferedStream bufferedStreamQual = new BufferedStream(fileStreamQual);
            StreamReader readerQual = new StreamReader(bufferedStreamQual);

            string qualLine;
            string header = null;
            bool bFirst = true;
            StringBuilder sbQual = new StringBuilder();

            while (!readerQual.EndOfStream)
            {
                if ((qualLine = readerQual.ReadLine()) != null)
                {
                    qualLine = qualLine.TrimEnd('\t', '\r', '\n');

                    if (qualLine.StartsWith(">"))
                    {
                        if (bFirst)
                        {
                            header = qualLine;
                        }
                        else
                        {
                            DataRow row = dt.NewRow();
                            row.ItemArray = new object[] { header, sbQual.ToString() };

                            dt.Rows.Add(row);

                            sbQual.Clear();
                            header = qualLine;
                        }
                    }
                    else
                    {
                        sbQual.Append(qualLine + Environment.NewLine);
                        bFirst = false;
                    }
                }
            }

            DataRow finalRow = dt.NewRow();
            List<Object> values = new List<object>();

            values.Add(header);
            values.Add(sbQual.ToString());
            finalRow.ItemArray = values.ToArray();

            dt.Rows.Add(finalRow);
            sbQual.Clear();

            readerQual.Close();

            bufferedStreamQual.Close();

            fileStreamQual.Close();

            return dt;
        }

        /// <summary>
        /// Reads FASTQ as four-line records. A line starting with "@" opens a record, and the next
        /// three lines are taken as sequence, comment and quality without any check of their
        /// content. Lines outside a record that do not start with "@" are skipped.
        /// </summary>
        public static DataTable ParseFastQToDataTable(string fastqFile, string tableName)
        {
            string line1, line2, line3, line4;
            FileStream fileStream = new FileStream(fastqFile, FileMode.Open, FileAccess.Read);
            BufferedStream bufferedStream = new BufferedStream(fileStream);
            StreamReader reader = new StreamReader(bufferedStream);

            DataTable dt = new DataTable(tableName);
            dt.Columns.Add("header", typeof(String)); //metadata/taxa and metrics
            dt.Columns.Add("seq", typeof(String));
            dt.Columns.Add("comment", typeof(String));
            dt.Columns.Add("qual", typeof(String));

            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                if (line.StartsWith("@"))
                {
                    DataRow row = dt.NewRow();
                    // Replace removes every "@" in the header, not only the leading one, so
                    // "@r1@x" is stored as "r1x".
                    line1 = line.Replace("@", "");
                    // These three lines are read inside the record, so a quality line that begins
                    // with "@" is never taken for a header. If the file ends mid-record, ReadLine
                    // returns null for the missing lines.
                    line2 = reader.ReadLine();
                    line3 = reader.ReadLine();
                    line4 = reader.ReadLine();

                    row.ItemArray = new object[] { line1, line2, line3, line4 };
                    dt.Rows.Add(row);
                }
            }

            reader.Close();

            bufferedStream.Close();

            fileStream.Close();

            return dt;
        }

        /// <summary>
        /// Swaps rows and columns. Each source row becomes a column named by its first cell, and
        /// each source column after the first becomes a row whose first cell is that column's name.
        /// A source with columns Id, A, B and rows (x, 1, 2) and (y, 3, 4) gives columns Key, x, y
        /// and rows (A, 1, 3) and (B, 2, 4). Two source rows with the same first cell give
        /// duplicate column names, which DataColumnCollection rejects with an exception.
        /// </summary>
        public static DataTable TransposeDataTable(DataTable dtSource, string Key)
        {
            DataTable targetTable = new DataTable();

            //Add columns by looping rows
            for (int i = 0; i <= dtSource.Rows.Count; i++)
            {
                // Makes Rows.Count + 1 columns with temporary names "0", "1" and so on: one for
                // Key and one per source row.
                targetTable.Columns.Add(Convert.ToString(i));
            }

            //Header row
            targetTable.Columns[0].ColumnName = Key;
            for (int i = 0; i < dtSource.Rows.Count; i++)
            {
                targetTable.Columns[i + 1].ColumnName = dtSource.Rows[i].ItemArray[0].ToString();
            }

            //add rows by looping columns        
            for (int rCount = 1; rCount < dtSource.Columns.Count; rCount++)
            {
                DataRow targetRow = targetTable.NewRow();
                targetRow[0] = dtSource.Columns[rCount].ToString();  //Header column

                for (int cCount = 1; cCount <= dtSource.Rows.Count; cCount++)
                {
                    // cCount starts at 1 so that column 0 keeps the header name; source row cCount
                    // - 1 supplies each value.
                    targetRow[cCount] = dtSource.Rows[cCount - 1][rCount];
                }

                targetTable.Rows.Add(targetRow);
            }

            return targetTable;
        }

        /// <summary>
        /// Builds a table with the given fields as columns, fills it from a tab-separated file and
        /// adds it to DS. No header line is skipped, so a header in the file becomes a data row.
        /// DataTableCollection.Add throws if DS already holds a table with this name.
        /// </summary>
        public static void ParseTabFileToDataSet(ref DataSet DS, string TabFile, string tablename, List<string> fields)
        {
            DataTable dt = new DataTable(tablename);
            foreach (string item in fields)
            {
                dt.Columns.Add(item);
            }

            using (StreamReader reader = new StreamReader(TabFile))
            {
                while (!reader.EndOfStream)
                {
                    // Trailing tabs are cut first. Trailing empty fields therefore leave their
                    // columns unset, and a line of only tabs is skipped.
                    string line = reader.ReadLine().TrimEnd('\t');
                    if (!string.IsNullOrEmpty(line))
                    {
                        var values = line.Split('\t').ToList();
                        int cIndex = 0;

                        DataRow dr = dt.NewRow();
                        foreach (string item in values)
                        {
                            // Values fill columns by position; a line with more fields than
                            // columns throws when cIndex passes the last column.
                            dr[cIndex] = item;
                            cIndex++;
                        }
                        dt.Rows.Add(dr);
                    }
                }
                reader.Close();
                reader.Dispose();
                DS.Tables.Add(dt);
            }

        }

        /// <summary>
        /// Takes column names from the file's first line. It first decodes the &amp;lt;, &amp;gt;,
        /// &amp;apos; and &amp;amp; entities and renames "16rRNA" to "Taxonomy" and "classs" to
        /// "class". Every later non-blank line becomes a row. Replace works on substrings, so
        /// "16rRNA" inside a longer name is replaced too. For an empty file the first ReadLine
        /// returns null, and the Replace call on it throws.
        /// </summary>
        public static DataTable ParseAnalysisTabFileToDataTable(string TabFile, string tablename)
        {
            DataTable dt = new DataTable(tablename);
            using StreamReader reader = new StreamReader(TabFile);
            // "&amp;" is decoded last, so a value such as "&amp;lt;" becomes "&lt;" and is not
            // decoded a second time into "<".
            string header = reader.ReadLine().Replace("&lt;", "<").Replace("&gt;", ">").Replace("&apos;", "'").Replace("&amp;", "&").Replace("16rRNA", "Taxonomy").Replace("classs", "class").TrimEnd('\t');

            foreach (var field in header.Split('\t'))
            {
                dt.Columns.Add(field);
            }

            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine().TrimEnd('\t');
                // Lines containing "no hits found" in any letter case are left out.
                if (!string.IsNullOrEmpty(line))
                    if (!line.ToLower().Contains("no hits found"))
                {
                        var values = line.Split('\t').ToList();
                        int cIndex = 0;

                        DataRow dr = dt.NewRow();
                        foreach (string item in values)
                        {
                            dr[cIndex] = item;
                            cIndex++;
                        }
                        dt.Rows.Add(dr);
                    }
            }
            reader.Close();
            reader.Dispose();
            return dt;
        }

        /// <summary>
        /// Reads a tab-separated file into a table whose columns come from its first line when
        /// useHeader is true, or from fields otherwise. The first loop pass only sets up columns:
        /// with useHeader it consumes the header line, and without it nothing is read, so line one
        /// is read as data on the next pass. A file with no lines never enters the loop and returns
        /// a table with no columns, even when fields are given.
        /// </summary>
        public static DataTable ParseTabFileToDataTable(string TabFile, string tablename, List<string> fields, bool useHeader)
        {
            DataTable dt = new DataTable(tablename);
            bool firstLine = false;
            using (StreamReader reader = new StreamReader(TabFile))
            {
                while (!reader.EndOfStream)
                {
                    if (firstLine == false)
                    {
                        if (useHeader == true)
                        { 
                            var header = reader.ReadLine();
                            foreach (var field in header.TrimEnd('\t').Split('\t'))
                            {
                                dt.Columns.Add(field);
                            }
                        }
                        else
                        {
                            foreach (string item in fields)
                            {
                                dt.Columns.Add(item);
                            }
                        }
                            firstLine = true;
                    }
                    else
                    {
                        string line = reader.ReadLine().TrimEnd('\t');
                        if (!string.IsNullOrEmpty(line))
                        {
                            var values = line.Split('\t').ToList();
                            int cIndex = 0;

                            DataRow dr = dt.NewRow();
                            foreach (string item in values)
                            {
                                dr[cIndex] = item;
                                cIndex++;
                            }
                            dt.Rows.Add(dr);
                        }
                    }
                }
                reader.Close();
                reader.Dispose();
                return dt;
            }

        }

        /// <summary>
        /// FASTQ reader like ParseFastQToDataTable, with three extra columns. seqdef keeps the
        /// first three '/'-separated parts of the header, so "x/y/z/w" gives "x/y/z"; a header with
        /// fewer than three parts makes split1[1] or split1[2] throw. hasBarcode and barcode are
        /// left null here.
        /// </summary>
        public static DataTable ParsePacBioFastQToDataTable(string fastqFile, string tableName)
        {
            string line1, line2, line3, line4;
            string[] split1;
            using FileStream fileStream = new FileStream(fastqFile, FileMode.Open, FileAccess.Read);
            BufferedStream bufferedStream = new BufferedStream(fileStream);
            StreamReader reader = new StreamReader(bufferedStream);

            DataTable dt = new DataTable(tableName);
            dt.Columns.Add("header", typeof(String)); //metadata/taxa and metrics
            dt.Columns.Add("seq", typeof(String));
            dt.Columns.Add("comment", typeof(String));
            dt.Columns.Add("qual", typeof(String));
            dt.Columns.Add("seqdef", typeof(String));
            dt.Columns.Add("hasBarcode", typeof(Boolean));
            dt.Columns.Add("barcode", typeof(String));

            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                if (line.StartsWith("@"))
                {
                    DataRow row = dt.NewRow();
                    line1 = line.Replace("@", "");
                    line2 = reader.ReadLine();
                    line3 = reader.ReadLine();
                    line4 = reader.ReadLine();
                    split1 = line1.Split('/');
                    row.ItemArray = new object[] { line1, line2, line3, line4, string.Format("{0}/{1}/{2}", split1[0], split1[1], split1[2]), null, null }; 
                    dt.Rows.Add(row);
                }
            }

            reader.Close();

            bufferedStream.Close();

            fileStream.Close();

            return dt;
        }

        /// <summary>
        /// Turns each list in values into one row over the fields columns. The table is added to DS
        /// only if no table of that name exists; otherwise the new table is dropped and DS is
        /// unchanged.
        /// </summary>
        public static void ParseValueListToDataSet(ref DataSet DS, string tablename, List<string> fields, List<string>[] values)
        {
            DataTable dt = new DataTable(tablename);
            foreach (string item in fields)
            {
                dt.Columns.Add(item);
            }

            int vIndex;
            for (int i = 0; i < values.Length;i++)
            {
                vIndex = 0;
                DataRow dr = dt.NewRow();
                foreach (string item in values[i])
                    {
                    // Null or empty items are skipped without advancing vIndex, so later items
                    // move left: ("a", "", "c") puts "a" in column 0 and "c" in column 1. More
                    // non-empty items than columns throws.
                    if (!string.IsNullOrEmpty(item))
                    {
                        dr[vIndex] = item;
                        vIndex++;
                    }
                    }
                dt.Rows.Add(dr);
            }
            if (!DS.Tables.Contains(dt.TableName))
            {
                DS.Tables.Add(dt);
            }

        }

    }
}
