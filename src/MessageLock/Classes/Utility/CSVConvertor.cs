/*
 * Writes a DataTable to delimited text and reads such text back into a table. The short overloads
 * fix a tab delimiter and UTF-16 encoding. Saving writes an optional header line of column names
 * and then one line per row. Loading checks the header against the table's columns, optionally
 * clears the table, then adds rows and skips any whose primary key is already present. Values are
 * written as they are, with no quoting, so a value that contains the delimiter or a line break
 * splits into extra fields when it is read back.
 */
using System;
using System.Text;
using System.Data;
using System.IO;

namespace MessageLock.Classes.Utility
{
    public class CSVConvertor
    {
        public static void SaveCsv(DataTable dTable, string fullPath, bool isIgnoreHeader)
        {
            SaveCsv(dTable, fullPath, Encoding.Unicode, Convert.ToChar(9), isIgnoreHeader);
        }

        public static void SaveCsv(DataTable oDataTable, string fullPath, Encoding enc, char delimiter, bool isIgnoreHeader)
        {
            // Any existing file is overwritten, and the created stream is wrapped again so that
            // the chosen encoding is used.
            StreamWriter sw = new StreamWriter(File.CreateText(fullPath).BaseStream, enc);
            try
            {
                StringBuilder sb = new StringBuilder();
                DataColumn oDataColumn;
                //Header
                if (!isIgnoreHeader)
                {
                    foreach (object column in oDataTable.Columns)
                    {
                        oDataColumn = ((DataColumn)(column));
                        sb.Append(oDataColumn.ColumnName + delimiter);
                    }
                    // Every name is followed by the delimiter, and Substring drops the last one:
                    // columns A and B give "A\tB\t", which becomes "A\tB". This needs at least one
                    // column, or the length passed is −1.
                    sw.WriteLine(sb.ToString().Substring(0, sb.ToString().Length - 1));
                    sb.Length = 0;
                }
                //Rows
                foreach (DataRow row in oDataTable.Rows)
                {
                    foreach (object columnItem in oDataTable.Columns)
                    {
                        oDataColumn = ((DataColumn)(columnItem));
                        // Append(object) uses the value's ToString, so a DBNull cell becomes an
                        // empty field.
                        sb.Append(row[oDataColumn.ColumnName]);
                        sb.Append(delimiter);
                    }
                    sw.WriteLine(sb.ToString().Substring(0, sb.ToString().Length - 1));
                    sb.Length = 0;
                }
            }
            catch (Exception x)
            {
                throw x;
            }
            finally
            {
                sw.Close();
            }
        }

        public static void LoadCsv(ref DataTable dTable, string fullPath, bool isIgnoreHeader, bool isRewrite, DataColumn[] keys)
        {
            LoadCsv(ref dTable, fullPath, Encoding.Unicode, Convert.ToChar(9), isIgnoreHeader, isRewrite, keys);
        }

        /// <summary>
        /// Throws CSVConvertorException when the file is missing or empty. The first line is always
        /// read as the header, even when isIgnoreHeader is true, so it is never loaded as data.
        /// </summary>
        public static void LoadCsv(ref DataTable dTable, string fullPath, Encoding enc, char delimiter, bool isIgnoreHeader, bool isRewrite, DataColumn[] keys)
        {
            if (!File.Exists(fullPath))
                throw new CSVConvertorException(string.Format( Resources.strFileDoesNotExist,fullPath));

            StreamReader sr = new StreamReader(File.OpenRead(fullPath), enc);
            try
            {
                string strReadLine;
                if ((strReadLine = sr.ReadLine()) == null)
                {
                    throw new CSVConvertorException(Resources.strFileIsEmpty);
                }

                string[] headerField = strReadLine.Split(delimiter);
                int HeadersCount = (headerField.Length > dTable.Columns.Count) ? headerField.Length : dTable.Columns.Count;

                // Names are compared position by position with CompareTo, which is
                // culture-sensitive; a position past the end of the shorter list compares as an
                // empty name. Every mismatch adds a message, and all of them are reported together
                // in one exception.
                if (!isIgnoreHeader)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < HeadersCount; i++)
                    {
                        string fileName = i < headerField.Length ? headerField[i] : "";
                        string tableName = i < dTable.Columns.Count ? dTable.Columns[i].ColumnName : "";
                        if (fileName.CompareTo(tableName) != 0)
                        {
                            sb.Append(String.Format(Resources.strCsvDataColumnTable, fileName, tableName));
                        }
                    }
                    string error = sb.ToString();
                    
                    if (!string.IsNullOrEmpty(error))
                    {
                        throw new CSVConvertorException(String.Format(Resources.strCsvLoadError, error));
                    }
                }
                // Clearing happens only after the header check has passed, so a failed check
                // leaves the table untouched.
                if (isRewrite)
                    dTable.Clear();

                string[] keyValues = null;
                if (keys != null)
                {
                    // The given keys replace the table's PrimaryKey, which Rows.Find needs for the
                    // duplicate check below.
                    dTable.PrimaryKey = keys;
                    keyValues = new string[keys.Length];
                }
                while ((strReadLine = sr.ReadLine()) != null)
                {
                    string[] field = strReadLine.Split(delimiter);
                    int i = 0;
                    DataRow row = dTable.NewRow();
                    foreach (DataColumn c in dTable.Columns)
                    {
                        // Fields map to columns by position. Auto-increment and read-only columns,
                        // and empty or missing fields, keep the column's default value.
                        if (!c.AutoIncrement && !c.ReadOnly && i < field.Length && !String.IsNullOrEmpty(field[i]))
                            row[c] = field[i];
                        i++;
                    }
                    if (keyValues != null)
                    {
                        for (i = 0; i < keys.Length; i++)
                        {
                            // Key values are looked up as strings: a key column Id with field "7"
                            // gives Find({"7"}). A row whose key already exists is dropped without
                            // notice, so rows already in the table and earlier lines win over
                            // later ones.
                            keyValues[i] = row[keys[i].ColumnName].ToString();
                        }
                        if (dTable.Rows.Find(keyValues) == null)
                            dTable.Rows.Add(row);
                    }
                    else
                    {
                        dTable.Rows.Add(row);
                    }
                }
            }
            finally
            {

                sr.Close();
            }
        }


        public class CSVConvertorException : Exception
        {
            public CSVConvertorException(string message) : base(message) { }
        }
    }

}
