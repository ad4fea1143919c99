/*
 * Acts as a callback for the Xceed zip component's file listing, which Check runs. For each entry,
 * it marks the archive as nested when the entry is empty or when Const reports its extension as
 * excluded.
 */
namespace MessageLock
{
    using System;
    using System.Windows.Forms;
    using Interop.XceedZip;
    using log4net;
    using System.IO;

    public class NestedChecker
    {
        private bool nested = false;
        private static readonly ILog Log = LogManager.GetLogger(typeof(NestedChecker));
        public NestedChecker()
        {
        }

        public bool Check(string zipPath)
        {
            XceedZip zip = MessageLock.Classes.Utility.Helpers.CreateZipObject();
            zip.ZipFilename = zipPath;
            zip.ListingFile += zip_ListingFile;
            zip.ListZipContents();
            return nested;
        }

        private void zip_ListingFile(string sFilename, string sComment, int lSize, int lCompressedSize, short nCompressionRatio,
                                     xcdFileAttributes xAttributes, int lCRC, DateTime dtLastModified, DateTime dtLastAccessed,
                                     DateTime dtCreated, xcdCompressionMethod xMethod, bool bEncrypted, int lDiskNumber, bool bExcluded,
                                     xcdSkippingReason xReason)
        {
            // Path.GetExtension keeps the leading dot, for example ".txt" for "notes.txt". A
            // zero-size entry sets the flag whatever its extension, and nothing here clears the
            // flag again.
            if (lSize == 0 || Const.isExcludedExtension(Path.GetExtension(sFilename)))
                nested = true;
        }
    }
}
