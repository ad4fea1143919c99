/*
 * Writes a DataTable to a comma-separated text file, with a header line of column names followed
 * by one line per row of each value's string form, and returns the full path it wrote. A name or
 * value holding a comma, a quote or a line break is quoted, as in RFC 4180.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace ExportDemo.Libraries
{
    public class CSVConvertor
    {
        public string Convert(DataTable oDataTable, string directoryPath, string fileName)
        {
            string sFileName;

            // A directory ending in a backslash or slash is used as it is; otherwise a backslash
            // is added, so C:\out with a.csv gives C:\out\a.csv. An empty directoryPath makes
            // Substring throw.
            if ((directoryPath.Substring(directoryPath.Length - 1, 1) == "\\") || (directoryPath.Substring(directoryPath.Length - 1, 1) == "/"))
            {
                sFileName = directoryPath + fileName;
            }
            else
            {
                sFileName = directoryPath + "\\" + fileName;
            }

            // CreateText overwrites any existing file at that path.
            StreamWriter oStreamWriter = File.CreateText(sFileName);

            try
            {
                System.Text.StringBuilder sbRowData = new System.Text.StringBuilder();

                // Write headers
                foreach (DataColumn col in oDataTable.Columns)
                {
                    sbRowData.Append(Quote(col.ColumnName) + ",");
                }

                // Removes the trailing comma; with no columns, Length - 1 is -1 and Substring throws.
                oStreamWriter.WriteLine(sbRowData.ToString().Substring(0, sbRowData.ToString().Length - 1));
                sbRowData.Length = 0;

                // Write data rows
                foreach (DataRow dataRow in oDataTable.Rows)
                {
                    foreach (DataColumn col in oDataTable.Columns)
                    {
                        // DBNull values turn into empty text.
                        sbRowData.Append(Quote(dataRow[col.ColumnName].ToString()) + ",");
                    }

                    oStreamWriter.WriteLine(sbRowData.ToString().Substring(0, sbRowData.ToString().Length - 1));
                    sbRowData.Length = 0;
                }
            }
            finally
            {
                oStreamWriter.Close();
            }

            return sFileName;
        }

        // A value holding a comma, a quote or a line break is written in quotes, its quotes
        // doubled, so that it stays one field; any other value is written as it is.
        private static string Quote(string value)
        {
            if (value.IndexOfAny(new char[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
