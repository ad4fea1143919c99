/*
 * Typed DataSets of the four lists kept in the local database. Each set holds one table named like
 * its list, with the columns the code and the preference pages bind to, keyed on the first column
 * as in the database. The preference page Designer files have no usings, so the namespace is made
 * global here.
 */
global using MessageLock.DataSets;
using System.Data;

namespace MessageLock.DataSets
{
    public class dsEmailPasswords : DataSet
    {
        public DataTable EmailPasswords { get; }

        public dsEmailPasswords()
        {
            // EmailAddress must stay column 0: the CSV import keys on Columns[0].
            EmailPasswords = ListTable.Add(this, "EmailPasswords", "EmailAddress", "InboundPassword", "OutboundPassword", "EncryptionAlgorithm");
            EmailPasswords.Columns.Add("InvertExtension", typeof(bool));
            EmailPasswords.Columns.Add("MessageType");
        }
    }

    public class dsExcludedFileExtensions : DataSet
    {
        public DataTable ExcludedFileExtensions { get; }

        public dsExcludedFileExtensions()
        {
            ExcludedFileExtensions = ListTable.Add(this, "ExcludedFileExtensions", "FileExtension", "Description");
        }
    }

    public class dsExcludedDomains : DataSet
    {
        public DataTable ExcludedDomains { get; }

        public dsExcludedDomains()
        {
            ExcludedDomains = ListTable.Add(this, "ExcludedDomains", "DomainName", "Description");
        }
    }

    public class dsExcludedEmails : DataSet
    {
        public DataTable ExcludedEmails { get; }

        public dsExcludedEmails()
        {
            ExcludedEmails = ListTable.Add(this, "ExcludedEmails", "EmailAddress", "Description");
        }
    }

    internal static class ListTable
    {
        /// <summary>
        /// Names the set after its class and adds the table with text columns, keyed on the first.
        /// </summary>
        internal static DataTable Add(DataSet set, string name, params string[] columns)
        {
            set.DataSetName = set.GetType().Name;
            DataTable table = set.Tables.Add(name);
            foreach (string column in columns)
                table.Columns.Add(column);
            table.PrimaryKey = new DataColumn[] { table.Columns[0] };
            return table;
        }
    }
}
