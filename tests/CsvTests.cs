using System.Data;
using System.IO;
using System.Text;
using MessageLock.Classes.Utility;
using Xunit;

namespace MessageLock.Tests
{
    public class CsvTests
    {
        [Fact]
        public void PasswordTableSurvivesExportAndImportAsUnicodeTabSeparatedText()
        {
            var table = new DataTable("EmailPasswords");
            table.Columns.Add("EmailAddress");
            table.Columns.Add("InboundPassword");
            table.Rows.Add("bob@example.org", "s3cret");
            table.Rows.Add("amy@example.org", "other");
            string path = Path.GetTempFileName();

            CSVConvertor.SaveCsv(table, path, false);
            Assert.Equal(new byte[] { 0xFF, 0xFE }, File.ReadAllBytes(path).Take2());

            var back = table.Clone();
            CSVConvertor.LoadCsv(ref back, path, false, true, null);
            Assert.Equal(2, back.Rows.Count);
            Assert.Equal("amy@example.org", back.Rows[1]["EmailAddress"]);
            Assert.Equal("other", back.Rows[1]["InboundPassword"]);
        }
    }

    static class ByteExtensions
    {
        public static byte[] Take2(this byte[] b) => new[] { b[0], b[1] };
    }
}
